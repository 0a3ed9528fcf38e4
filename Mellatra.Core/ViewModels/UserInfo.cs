using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.ViewModels
{
    /// <summary>
    /// Snapshot of the signed-in user's identity, credentials and feature permissions, built from a
    /// mobile login result.
    /// </summary>
    public sealed class UserInfo
    {
        /// <summary>
        /// Every flag starts false and every permission starts at its default, except SendMessages,
        /// which starts at Normal.
        /// </summary>
        public UserInfo()
        {
            SendMessages = FeatureAccessLevel.Normal;
        }

        /// <summary>
        /// The key is stored as the password for a password login and as the access token
        /// otherwise. The other credential is set to an empty string, never left null. The refresh
        /// token comes from the caller, not from the result.
        /// </summary>
        internal UserInfo(MobileLoginResult r, string key, LoginType loginType, string refreshToken)
        {
            // Default only; r.SendMessages overwrites it further down.
            SendMessages = FeatureAccessLevel.Normal;
            if (loginType == LoginType.Password)
            {
                Password = key;
                AccessToken = "";
            }
            else
            {
                AccessToken = key;
                Password = "";
            }
            // Each value is copied one by one from the login result, so a permission added to
            // MobileLoginResult also needs a line here before UserInfo carries it.
            EmployeeID = r.EmployeeID;
            UserName = r.UserName;
            RealName = r.RealName;
            Domain = r.Domain;
            Role = r.Role;
            ShowTR = r.ShowTR;
            ShowPM = r.ShowPM;
            ShowPI = r.ShowPI;
            HasVendorCOI = r.HasVendorCOI;
            CanViewPortfolioData = r.CanViewPortfolioData;
            Pools = r.Pools;
            CanViewPortfolioData = r.CanViewPortfolioData;
            IsAvailablePI = r.IsAvailablePI;
            IsAvailablePM = r.IsAvailablePM;
            UsesGeoDispatch = r.UsesGeoDispatch;
            ShowEmergencySection = r.ShowEmergencySection;
            ShowTenantContactSearch = r.ShowTenantContactSearch;
            ShowTrWorkOrderSearch = r.ShowTrWorkOrderSearch;
            ShowVendorSearch = r.ShowVendorSearch;
            ShowVendorCoiSection = r.ShowVendorCoiSection;
            NotificationPermission = r.NotificationPermission;
            CanCloseWorkOrder = r.CanCloseWorkOrder;
            IsRequestTypeRequired = r.IsRequestTypeRequired;
            UsesAdmin = r.UsesAdmin;
            UsesBillingApproval = r.UsesBillingApproval;
            ShowServiceDollarValues = r.ShowServiceDollarValues;
            ShowServices = r.ShowServices;
            ShowLeases = r.ShowLeases;
            CompanyID = r.CompanyID;
            CompanyShortName = r.CompanyShortName;
            BillingRules = r.BillingRules;
            CanViewInspections = r.CanViewInspections;
            CanCreateInspections = r.CanCreateInspections;
            SendMessages = r.SendMessages;
            TrWorkOrderPermission = r.TrWorkOrderPermission;
            PmWorkOrderPermission = r.PmWorkOrderPermission;
            RefreshToken = refreshToken;
            CompanyUsesAssetCode = r.CompanyUsesAssetCode;
            CanScanAssetCode = r.CanScanAssetCode;
            PrimaryEmailAddress = r.PrimaryEmailAddress;
        }

        public int EmployeeID { get; set; }

        public string UserName { get; set; }

        public string RealName { get; set; }

        public string Domain { get; set; }

        public EmployeeRole Role { get; set; }

        public bool ShowTR { get; set; }

        public bool ShowPM { get; set; }
        public bool ShowPI { get; set; }

        public bool HasVendorCOI { get; set; }

        public bool CanViewPortfolioData { get; set; }

        /// <summary>
        /// Pool IDs the user belongs to. This may be null, and GetWoActions checks for null before
        /// matching a pool-assigned order against it.
        /// </summary>
        public int[] Pools { get; set; }

        /// <summary>
        /// FeatureAccessLevel values are compared by order, with &gt;= ReadOnly or &gt;= Edit, or
        /// after a cast to int with &gt;= 1. Reordering the enum changes every such check.
        /// </summary>
        public FeatureAccessLevel NotificationPermission { get; set; }

        public bool UsesBillingApproval { get; set; }

        public bool UsesAdmin { get; set; }

        public bool IsRequestTypeRequired { get; set; }

        public bool IsAvailablePI { get; set; }

        public bool IsAvailablePM { get; set; }

        public bool UsesGeoDispatch { get; set; }

        public FeatureAccessLevel ShowServices { get; set; }

        public FeatureAccessLevel ShowServiceDollarValues { get; set; }

        public FeatureAccessLevel CanCloseWorkOrder { get; set; }

        public FeatureAccessLevel ShowLeases { get; set; }

        public FeatureAccessLevel CanViewInspections { get; set; }

        public FeatureAccessLevel CanCreateInspections { get; set; }

        public FeatureAccessLevel SendMessages { get; set; }

        /// <summary>
        /// The billing rules configured for the company
        /// </summary>
        public BillingRule[] BillingRules { get; set; }

        /// <summary>
        /// The User's Current Company ID
        /// </summary>
        public int CompanyID { get; set; }

        /// <summary>
        /// The User's Current Company Short Name
        /// </summary>
        public string CompanyShortName { get; set; }

        /// <summary>
        /// Whether the tr work order search section should be shown
        /// </summary>
        public bool ShowTrWorkOrderSearch { get; set; }

        /// <summary>
        /// Whether the tenant contact search should be shown
        /// </summary>
        public bool ShowTenantContactSearch { get; set; }

        /// <summary>
        /// Whether the vendor search section should be shown
        /// </summary>
        public bool ShowVendorSearch { get; set; }

        /// <summary>
        /// Whether the emergency section should be shown
        /// </summary>
        public bool ShowEmergencySection { get; set; }

        /// <summary>
        /// Whether the vendor COI button should be shown
        /// </summary>
        public bool ShowVendorCoiSection { get; set; }

        /// <summary>
        /// The password of the current logged in user
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The Access Token for the current logged in user
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// The Refresh Token for the current logged in user
        /// </summary>
        public string RefreshToken { get; set; }

        public FeatureAccessLevel TrWorkOrderPermission { get; set; }

        public FeatureAccessLevel PmWorkOrderPermission { get; set; }

        /// <summary>
        /// Whether the User's Current Company uses asset codes
        /// </summary>
        public bool CompanyUsesAssetCode { get; set; }

        /// <summary>
        /// The User's Current Employee can Scan the asset code or not.
        /// </summary>
        public bool CanScanAssetCode { get; set; }

        /// <summary>
        /// The User employee email address
        /// </summary>
        public string PrimaryEmailAddress { get; set; }
    }
}
