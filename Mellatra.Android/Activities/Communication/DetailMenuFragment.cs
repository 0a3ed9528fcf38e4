using Android.OS;
using Android.Views;

using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;

using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// The right menu of a sent emergency communication: home, details, statistics and the contact and employee recipients.
    /// Its view model is a MainMenuView, so it uses the navigation menu layout of MainMenuFragment.
    /// </summary>
    public class DetailMenuFragment : MvxFragment
    {
        public new DetailMenuView ViewModel
        {
            get { return (DetailMenuView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view the base call returns is discarded; the bound navigation_menu layout takes
            // its place.
            base.OnCreateView(inflater, container, savedInstanceState);

            // With a null root, the layout's top-level layout attributes are not applied here; the
            // container that adds the view decides its size.
            return this.BindingInflate(Resource.Layout.navigation_menu, null);
        }
    }
}
