/*
 * Login response for the mobile client. It holds a result code, the employee and company identity,
 * and the flags and FeatureAccessLevel values that turn app sections and permissions on or off. It
 * is read with Newtonsoft.Json, whose attribute renames one field.
 */
using Newtonsoft.Json;

namespace Mellatra.Employees.Api.Models
{
    public class MobileLoginResult
    {
        public LoginResultCode Code { get; set; }
        public int EmployeeID { get; set; }
        public string UserName { get; set; }
        public string RealName { get; set; }
        public string Domain { get; set; }
        public EmployeeRole Role { get; set; }
        /// <summary>
        /// ShowTR, ShowPM and ShowPI are booleans, whereas ShowServices and the permission fields
        /// below use FeatureAccessLevel.
        /// </summary>
        public bool ShowTR { get; set; }
        public bool ShowPM { get; set; }
        public bool ShowPI { get; set; }
        public bool HasVendorCOI { get; set; }
        public bool CanViewPortfolioData { get; set; }
        /// <summary>
        /// Pool ids as an int array; this is null unless the response supplies it.
        /// </summary>
        public int[] Pools { get; set; }
        public FeatureAccessLevel NotificationPermission { get; set; }
        public bool UsesBillingApproval { get; set; }
        public bool UsesAdmin { get; set; }
        /// <summary>
        /// If this is true, the user must be prompted to select a request type when creating an anonymous request.
        /// </summary>
        public bool IsRequestTypeRequired { get; set; }
        public bool IsAvailablePI { get; set; }
        public bool IsAvailablePM { get; set; }
        /// <summary>
        /// The JSON key CompanyUsesGeodispatch fills UsesGeoDispatch, so renaming the property
        /// keeps the wire name while changing the attribute does not.
        /// </summary>
        [JsonProperty("CompanyUsesGeodispatch")]
        public bool UsesGeoDispatch { get; set; }
        public FeatureAccessLevel ShowServices { get; set; }
        public FeatureAccessLevel ShowServiceDollarValues { get; set; }
        public FeatureAccessLevel ShowLeases { get; set; }
        public FeatureAccessLevel CanCloseWorkOrder { get; set; }
        public FeatureAccessLevel CanViewInspections { get; set; }
        public FeatureAccessLevel CanCreateInspections { get; set; }
        /// <summary>
        /// Each entry pairs a BillingRuleType with a BillingRuleLevel; the array is null unless it
        /// is sent.
        /// </summary>
        public BillingRule[] BillingRules { get; set; }
        public int CompanyID { get; set; }
        public string CompanyShortName { get; set; }
        public bool ShowTrWorkOrderSearch { get; set; }
        public bool ShowTenantContactSearch { get; set; }
        public bool ShowVendorSearch { get; set; }
        public bool ShowEmergencySection { get; set; }
        public bool ShowVendorCoiSection { get; set; }
        public FeatureAccessLevel SendMessages { get; set; }
        public FeatureAccessLevel TrWorkOrderPermission { get; set; }
        public FeatureAccessLevel PmWorkOrderPermission { get; set; }
        public bool CompanyUsesAssetCode { get; set; }
        public bool CanScanAssetCode { get; set; }
        public string PrimaryEmailAddress { get; set; }
    }
}
