using Android.OS;
using Android.Views;

using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;

using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Android.Activities.Communication
{
    /// <summary>
    /// The right menu of the emergency list: filter the sent communications by property and subject.
    /// </summary>
    public class FilterMenuFragment : MvxFragment
    {
        public new FilterMenuView ViewModel
        {
            get { return (FilterMenuView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view the base call returns is discarded; the bound filter layout takes its
            // place.
            base.OnCreateView(inflater, container, savedInstanceState);

            // A null root means the layout's top-level layout attributes are not applied here.
            return this.BindingInflate(Resource.Layout.CommunicationFilterMenu, null);
        }
    }
}
