/*
 * Inspection history list screen titled from its view model. Back closes an open sliding menu
 * first and otherwise returns to the issued list instead of using the default back behavior. A new
 * intent delivered to the existing SingleTop instance reloads the histories.
 */
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.Views;
using Android.Widget;

using Mellatra.Core.ViewModels.Inspection.MyWorks;

namespace Mellatra.Android.Activities.Inspections.MyWork
{
    [Activity(Label = "Inspection History List", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop)]
    public class MyWorksInspectionHistoryList : BaseInspectionFragmentActivity
    {
        public new InspectionHistoryListViewModel ViewModel
        {
            get { return (InspectionHistoryListViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override string Title
        {
            get
            {
                return this.ViewModel.Title;
            }
        }

        protected override int LayoutResourceID => Resource.Layout.MyWorksInspectionHistoryList;

        public override void OnBackPressed()
        {
            // rightMenu exists here because ShowMenuButton keeps its default of true, so the base
            // created it.
            if (rightMenu.IsMenuShowing)
            {
                UiHelper.Hide(rightMenu);
            }
            else
            {
                GoToIssuedList();
            }
        }


        protected override async void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Nothing awaits this override, so the reload finishes after Android's call has
            // returned.
            await this.ViewModel.LoadHistories();

        }
    }
}
