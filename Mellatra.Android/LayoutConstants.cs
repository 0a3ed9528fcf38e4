/*
 * Gathers the layout resource ids of the inspection screens as constants, so other code can refer
 * to them through one class.
 */
namespace Mellatra.Android
{
    /// <summary>
    /// Layouts of the inspection screens.
    /// </summary>
    public static class LayoutConstants
    {
        public const int InspectionSectionListView = Resource.Layout.InspectionSectionListView;
        public const int InspectionSectionDetailView = Resource.Layout.InspectionSectionDetailView;
        public const int InspectionTaskApplyAll = Resource.Layout.InspectionTaskApplyAll;
        public const int InspectionTaskDetail = Resource.Layout.InspectionTaskDetail;
    }
}
