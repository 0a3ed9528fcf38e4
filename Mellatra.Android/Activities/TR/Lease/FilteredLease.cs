/*
 * Shows FilteredLeaseViewModel in an MvvmCross activity. The layout is inflated after
 * base.OnViewModelSet, so the view model is already attached when the layout is created. The
 * ViewModel property only re-types the base property.
 */
namespace Mellatra.Android.Activities.TR.Lease
{
    using Core.ViewModels.Tr.Lease;

    using Cirrious.MvvmCross.Droid.Views;

    using global::Android.App;
    using global::Android.Content.PM;

    [Activity(Label = "Lease", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FilteredLease : MvxActivity
    {
        private LegacyBar.Library.Bar.LegacyBar actionBar;

        public new FilteredLeaseViewModel ViewModel
        {
            get { return (FilteredLeaseViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.FilteredLease);
        }
    }
}
