using System;
using Android.OS;
using Android.Views;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.BindingContext;
using AndroidX.Fragment.App;

using Mellatra.Core.ViewModels;

namespace Mellatra.Android.Activities.Base
{
    /// <summary>
    /// 모든 프래그먼트가 상속받는 기본 프래그먼트 클래스입니다.
    ///  - Layout을 정의하고 뷰모델과 바인딩
    ///  - 뷰 상태를 저장하고 복원
    /// </summary>
    public abstract class BaseFragment : MvxFragment
    {
        /// <summary>
        /// Used to rebuild the view model after state restore, so it must match the type this
        /// fragment binds to.
        /// </summary>
        protected abstract Type ViewModelType { get; }
        protected abstract int LayoutId { get; }

        private IMvxViewModelLoader viewModelLoader;

        protected IMvxViewModelLoader ViewModelLoader
        {
            get
            {
                // Resolved from the container on first access and cached for later calls.
                viewModelLoader = viewModelLoader ?? Mvx.Resolve<IMvxViewModelLoader>();   
                return viewModelLoader;
            }
        }
        #region Override Methods

        /// <summary>
        /// 프래그먼트의 Layout 정의하고 뷰모델과 바인딩
        /// </summary>
        /// <param name="inflater">Layout Inflater</param>
        /// <param name="container">상위 View Group</param>
        /// <param name="savedInstanceState">저장된 인스턴스 상태</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Only the base call's side effects are needed; its returned view is discarded.
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflated with no parent; attaching the view to the container is left to the fragment
            // manager.
            return this.BindingInflate(LayoutId, null);
        }
        /// <summary>
        /// 프래그먼트의 상태를 저장하여 화면 회전과 같은 구성 변경 후 복원
        /// </summary>
        /// <param name="outState">저장할 상태를 포함하는 번들</param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            // Saved under "ViewModelBundle" before the base call; OnViewStateRestored reads the
            // same key, so the two keys must stay equal.
            var viewModelBundle = ViewModel.SaveStateBundle();
            UiHelper.PutObject(outState, "ViewModelBundle", viewModelBundle);
            base.OnSaveInstanceState(outState);
        }
        /// <summary>
        /// 저장된 상태에서 프래그먼트의 뷰모델을 복원
        /// </summary>
        /// <param name="savedInstanceState">복원할 상태를 포함하는 번들</param>
        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);

            // The bundle is null on first creation; only a recreated fragment loads a new view
            // model, which replaces the current one.
            if (savedInstanceState != null)
            {
                var request = MvxViewModelRequest.GetDefaultRequest(ViewModelType);
                var viewModelBundle = UiHelper.GetObject<MvxBundle>(savedInstanceState, "ViewModelBundle");
                ViewModel = ViewModelLoader.LoadViewModel(request, viewModelBundle);
            }
        }
        /// <summary>
        /// 프래그먼트가 재개될 때 뷰모델에 재개 상태를 알림
        /// </summary>
        public override void OnResume()
        {
            // ViewModel must implement IVisibilityViewModel; the casts in the lifecycle methods
            // throw InvalidCastException otherwise.
            base.OnResume();
            ((IVisibilityViewModel)ViewModel).IsResumed();
        }
        /// <summary>
        /// 프래그먼트가 일시 중지될 때 뷰모델에 일시 중지 상태를 알림
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            ((IVisibilityViewModel)ViewModel).IsPaused();
        }
        /// <summary>
        /// 프래그먼트가 파괴될 때 뷰모델에 파괴 상태를 알림
        /// </summary>
        public override void OnDestroy()
        {
            ((IVisibilityViewModel)ViewModel).IsDestroyed();
            // Runs after IsDestroyed, so the view model is notified before base teardown.
            base.OnDestroy();
        }
        #endregion
    }
}
