/*
 * Static visibility rules for home-screen tiles and features, each computed fresh from the current
 * AppGlobal.User settings. Several rules repeat the same conditions: inspections need ShowPI,
 * IsAvailablePI and at least read-only inspection access, and the emergency section counts at
 * ReadOnly for overviews but needs Edit for creating. Access levels are compared by the
 * FeatureAccessLevel enum's order.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core
{
    public static class VisibilityExtension
    {
        public static bool ShowOverviewTile()
        {
            // Needs portfolio access and at least one of TR, a readable emergency section, or
            // inspections, which is the same test as IsInspectionsVisible.
            return AppGlobal.User.CanViewPortfolioData && (AppGlobal.User.ShowTR || (AppGlobal.User.ShowEmergencySection && AppGlobal.User.NotificationPermission >= FeatureAccessLevel.ReadOnly) || (AppGlobal.User.ShowPI && AppGlobal.User.IsAvailablePI && AppGlobal.User.CanViewInspections >= FeatureAccessLevel.ReadOnly));
        }

        public static bool ShowCreateTile()
        {
            // Needs no portfolio access, and PM alone is enough here, unlike the overview tile;
            // emergencies count only at Edit level.
            return AppGlobal.User.ShowTR || AppGlobal.User.ShowPM || (AppGlobal.User.ShowPI && AppGlobal.User.IsAvailablePI && AppGlobal.User.CanViewInspections >= FeatureAccessLevel.ReadOnly) || (AppGlobal.User.ShowEmergencySection && AppGlobal.User.NotificationPermission >= FeatureAccessLevel.Edit);
        }

        public static bool ShowSearchTile()
        {
            return AppGlobal.User.CanViewPortfolioData;
        }

        public static bool IsInspectionsVisible()
        {
            return AppGlobal.User.ShowPI && AppGlobal.User.IsAvailablePI && AppGlobal.User.CanViewInspections >= FeatureAccessLevel.ReadOnly;
        }

        public static bool IsCreateEmergencyVisible()
        {
            return AppGlobal.User.ShowEmergencySection && AppGlobal.User.NotificationPermission >= FeatureAccessLevel.Edit;
        }

        public static bool IsOverviewEmergencyVisible()
        {
            return AppGlobal.User.ShowEmergencySection && AppGlobal.User.NotificationPermission >= FeatureAccessLevel.ReadOnly;
        }

        public static bool IsAssetTagVisible() 
        {
            var userInfo = AppGlobal.User;
            // All three user flags must be set; asset codes only apply when PM is shown.
            return userInfo.ShowPM && userInfo.CompanyUsesAssetCode && userInfo.CanScanAssetCode;
        }
    }
}
