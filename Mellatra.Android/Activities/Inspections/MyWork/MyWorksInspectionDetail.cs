/*
 * Inspection detail screen on the shared base with an upper-cased localized title and its own
 * layout. It is declared SingleTop, so BackToInspectionDetails in the base reuses an existing
 * instance.
 */
using System;
using Android.App;
using Android.Content.PM;
using Mellatra.Core.ViewModels.Inspection.MyWorks;

namespace Mellatra.Android.Activities.Inspections.MyWork
{
    [Activity(Label = "Inspection Details", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop)]
    public class MyWorksInspectionDetail : BaseInspectionFragmentActivity
    {
        protected override string Title
        {
            // The key is looked up through the base indexer before upper-casing.
            get { return this["InspectionDetails"].ToUpper(); }
        }

        protected override int LayoutResourceID => Resource.Layout.MyWorksInspectionDetail;

        public new InspectionDetailViewModel ViewModel
        {
            get { return (InspectionDetailViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
