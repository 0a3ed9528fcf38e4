/*
 * Fragment that shows the work-order menu. It inflates the menu layout with MvvmCross binding
 * against a WoMenuViewModel.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Core.Droid;
using Mellatra.Core.ViewModels.Tr;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;

namespace Mellatra.Android.Activities.TR
{
    public class WoMenuFragment : MvxFragment
    {
        new public WoMenuViewModel ViewModel
        {
            get 
            { 
                // A hard cast, so a view model of another type throws here.
                return (WoMenuViewModel) base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }

		public override global::Android.Views.View OnCreateView( LayoutInflater inflater , ViewGroup container , Bundle savedInstanceState )
		{
			base.OnCreateView( inflater , container , savedInstanceState );
			// The base view is discarded. The bound layout is inflated without a parent and
			// returned instead.
			return this.BindingInflate( Resource.Layout.item_menu_metal , null );
		}

    }
}
