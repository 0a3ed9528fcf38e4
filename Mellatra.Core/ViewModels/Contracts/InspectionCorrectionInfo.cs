/*
 * Extension that decides whether to show floor and suite details: true unless the building and
 * area names match after trimming and ignoring case, so " Tower A" against "tower a" gives false.
 */
using System;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.ViewModels.Contracts
{
    public static class InspectionCorrectionInfo
    {
        public static bool ShowFloorSuiteHelper(this IInspectionCorrectionInfo @this)
        {
            var thisBuilding = @this.BuildingName.Trim();
            var area = @this.AreaName.Trim();
            var equal = thisBuilding.Equals(area, StringComparison.InvariantCultureIgnoreCase);
            return !equal;
        }
    }
}
