/*
 * Shows LeaseCodeListViewModel in an MvvmCross activity whose layout is inflated once the view
 * model is attached. On destroy, the view model is notified before the base teardown runs.
 */
namespace Mellatra.Android.Activities.TR.Lease
{
    using Mellatra.Core.ViewModels;
    using Mellatra.Core.ViewModels.Tr.Lease;

    using Cirrious.MvvmCross.Droid.Views;
    using Cirrious.MvvmCross.ViewModels;

    using global::Android.App;
    using global::Android.Content.PM;

    [Activity(Label = "Lease List", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LeaseCodeList : MvxActivity
    {
        private LegacyBar.Library.Bar.LegacyBar actionBar;

        public new LeaseCodeListViewModel ViewModel
        {
            get { return (LeaseCodeListViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.LeaseCodeList);
        }

        /// <summary>
        /// The cast requires the view model to implement IVisibilityViewModel, otherwise it throws
        /// InvalidCastException. The notification runs before base.OnDestroy, while the activity is
        /// still alive.
        /// </summary>
        protected override void OnDestroy()
        {
            ((IVisibilityViewModel)this.ViewModel).IsDestroyed();
            base.OnDestroy();
        }
    }
}
