using Android.OS;
using Android.Views;

using Cirrious.MvvmCross.Droid.Fragging.Fragments;

using Mellatra.Core.ViewModels;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace Mellatra.Android.Activities.Base
{
    /// <summary>
    /// 메인 메뉴를 표시하는 프래그먼트입니다.
    /// </summary>
    public class MainMenuFragment : MvxFragment
    {
        /// <summary>
        /// 메인 메뉴 뷰모델
        /// </summary>
        public new MainMenuView ViewModel
        {
            // The hard cast throws InvalidCastException if a view model of another type is bound;
            // null passes through.
            get { return (MainMenuView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// 프래그먼트의 뷰를 생성하고 레이아웃을 설정합니다.
        /// </summary>
        /// <param name="inflater">레이아웃 인플레이터</param>
        /// <param name="container">상위 뷰 그룹</param>
        /// <param name="savedInstanceState">저장된 인스턴스 상태</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Uses the navigation_menu layout, so its bindings resolve against MainMenuView.
            return this.BindingInflate(Resource.Layout.navigation_menu, null);
        }
    }
}
