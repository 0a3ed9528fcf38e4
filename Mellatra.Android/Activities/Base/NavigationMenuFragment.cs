using Android.OS;
using Android.Views;

using Cirrious.MvvmCross.Droid.Fragging.Fragments;

using Mellatra.Core.ViewModels;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace Mellatra.Android.Activities.Base
{
    /// <summary>
    /// Hosts the navigation menu and exposes the bound view model typed as NavigationMenuViewModel.
    /// </summary>
    public class NavigationMenuFragment : MvxFragment
    {
        /// <summary>
        /// 프래그먼트에서 사용할 View Model
        /// </summary>
        public new NavigationMenuViewModel ViewModel
        {
            // The hard cast throws InvalidCastException for any other view model type; null passes
            // through.
            get { return (NavigationMenuViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
        /// <summary>
        /// 프래그먼트의 View를 생성
        /// </summary>
        /// <param name="inflater">Layout Inflater</param>
        /// <param name="container">상위 View Group</param>
        /// <param name="savedInstanceState">저장된 인스턴스 상태</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated with no parent; the base result above is discarded.
            return this.BindingInflate(Resource.Layout.navigation_menu, null);
        }
    }
}
