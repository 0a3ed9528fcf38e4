using Mellatra.Employees.Api.Models;

namespace Mellatra.Core
{
    public static partial class AppGlobal
    {
        /// <summary>Levels of <see cref="ViewModels.UserInfo.ShowServices"/>.</summary>
        public enum ShowServicesSettings
        {
            /// <summary>
            /// Members take their values from the API enums, so a level cast to int compares equal
            /// with these.
            /// </summary>
            ReadOnly = (int)FeatureAccessLevel.ReadOnly
        }

        /// <summary>Levels of <see cref="ViewModels.UserInfo.ShowLeases"/>.</summary>
        public enum ShowLeasesSettings
        {
            ActiveCodes = (int)FeatureAccessLevel.ReadOnly
        }

        /// <summary>Levels of <see cref="ViewModels.UserInfo.ShowServiceDollarValues"/>.</summary>
        public enum ShowServiceDollarValuesSettings
        {
            Enabled = (int)FeatureAccessLevel.ReadOnly
        }

        /// <summary>Work order statuses past which services can no longer be edited.</summary>
        public enum WOStatus
        {
            /// <summary>
            /// Values equal WorkOrderStatus's, so a status cast to int matches these members.
            /// </summary>
            BillingApproved = (int)WorkOrderStatus.BillingApproval,
            Invoiced = (int)WorkOrderStatus.Invoiced
        }

        /// <summary>Levels of a billing rule warning on a work order.</summary>
        public enum WARNING_BILLINGRULES
        {
            NORMAL = (int)BillingRuleLevel.None
        }
    }
}
