/*
 * Fragment that shows the filter menu inside the sliding menu of the inspection screens.
 * BaseInspectionFragmentActivity creates it when the menu view model's type name is FilterMenuVM
 * and assigns that view model before inserting it.
 */
using Android.OS;
using Android.Views;
using Mellatra.Core.ViewModels.Inspection;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Android.Activities.Inspections
{
    public class InspectionFilterMenu : MvxFragment
    {
        public new FilterMenuVM ViewModel
        {
            get { return (FilterMenuVM)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Inflated with data binding against ViewModel and no parent.
            return this.BindingInflate(Resource.Layout.MenuFilterInFragmentActivity, null);
        }
    }

}
