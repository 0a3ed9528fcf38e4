/*
 * Shows ServicePickerViewModel in an MvvmCross activity, inflating the ServicePicker layout only
 * after the base has attached the view model. It also offers a lazily resolved view-model loader
 * and a helper that shows or hides the action bar according to its title.
 */
namespace Mellatra.Android.Activities.TR.Service
{
    using Cirrious.CrossCore;
    using Cirrious.MvvmCross.Droid.Views;
    using Cirrious.MvvmCross.ViewModels;

    using Core.ViewModels.Tr;

    using global::Android.App;
    using global::Android.Content.PM;

    [Activity(Label = "Service Picker", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ServicePicker : MvxActivity
    {
        private ICustomPresenter presenter;
        private IMvxViewModelLoader viewModelLoader;

        protected LegacyBar.Library.Bar.LegacyBar actionBar;

        private LegacyBar.Library.BarActions.ActionLegacyBarAction menuAction;

        public new ServicePickerViewModel ViewModel
        {
            get
            {
                return (ServicePickerViewModel)base.ViewModel;
            }

            set
            {
                base.ViewModel = value;
            }
        }

        /// <summary>
        /// The loader is resolved from the Mvx container on first access and cached, so later reads
        /// reuse the same instance.
        /// </summary>
        protected IMvxViewModelLoader ViewModelLoader
        {
            get
            {
                this.viewModelLoader = this.viewModelLoader ?? Mvx.Resolve<IMvxViewModelLoader>();
                return this.viewModelLoader;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.ServicePicker);
        }

        /// <summary>
        /// An empty or null title hides the bar. The gone flag is passed through to
        /// UiHelper.ToVisibility to choose how the bar is hidden.
        /// </summary>
        private void SetFrameTitle(string title, bool gone = true)
        {
            actionBar.Visibility = UiHelper.ToVisibility(!string.IsNullOrEmpty(title), gone);
            actionBar.Title = title;
        }
    }
}
