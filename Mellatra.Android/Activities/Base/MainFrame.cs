/*
 * Hosts the main screen: a single content frame whose fragment is swapped as view models are
 * requested, plus a title bar and a right-hand sliding menu whose fragment follows the current
 * view model. The presenter resolved in OnCreate routes requests for the registered view model
 * types to Show, which maps each type name to a fragment class, replaces the content and updates
 * the title and menu. OnBackPressed and OnRestoreInstanceState repeat that title and menu refresh
 * for whatever fragment ends up in the frame. Message subscriptions and the network-status handler
 * exist only between OnResume and OnPause, and only when the device was online at resume.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Fragging;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.Plugins.Messenger;

using Mellatra.Core.Message;
using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.Communication;

using SlidingMenuSharp;

using Mellatra.Android.Activities.Communication;
using LegacyBar.Library.Bar;
using LegacyBar.Library.BarActions;
using Cirrious.MvvmCross.ViewModels;
using Mellatra.Core;
using AndroidX.Fragment.App;

namespace Mellatra.Android.Activities.Base
{
    /// <summary>
    /// 메인 프레임 액티비티로, 애플리케이션의 주요 프래그먼트를 관리합니다.
    /// </summary>
    [Activity(Label = "Main Frame", ScreenOrientation = ScreenOrientation.Portrait)]			
    public class MainFrame : MvxFragmentActivity, IFragmentHost 
    {
        #region Field 
        /// <summary>
        /// Set in OnCreate and passed to RegisterViewModelHosting.
        /// </summary>
        private ICustomPresenter presenter;
        private IMvxMessenger messenger;
        private IMvxViewModelLoader viewModelLoader;

        /// <summary>
        /// Hold the subscriptions made in OnResume; OnPause unsubscribes and clears them, and they
        /// stay null when the device was offline at resume.
        /// </summary>
        private MvxSubscriptionToken exitToken;
        private MvxSubscriptionToken filterToken;

        /// <summary>
        /// Title-bar button that toggles the right menu; LoadSlidingMenu adds it only when the
        /// current view model has a menu.
        /// </summary>
        private ActionLegacyBarAction menuAction;
        #endregion

        #region Property 
        /// <summary>
        /// The getter casts the base view model, so it throws InvalidCastException if a view model
        /// of another type was assigned.
        /// </summary>
        public new MainFrameView ViewModel
        {
            get { return (MainFrameView)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected IMvxMessenger Messenger
        {
            get
            {
                // Resolved from the Mvx container on first use and reused afterwards;
                // ViewModelLoader below works the same way.
                messenger = messenger ?? Mvx.Resolve<IMvxMessenger>();
                return messenger;
            }
        }

        protected IMvxViewModelLoader ViewModelLoader
        {
            get
            {
                viewModelLoader = viewModelLoader ?? Mvx.Resolve<IMvxViewModelLoader>();
                return viewModelLoader;
            }
        }
        #endregion

        #region Public Field
        /// <summary>
        /// Static, so it is shared by every instance; it picks which screen ShowFragment opens and
        /// which offline message OnResume shows.
        /// </summary>
        public static MainFrameFragment FrameFragment { get; set; }
        #endregion

        #region Protected Field
        protected LegacyBar.Library.Bar.LegacyBar actionBar;
        protected SlidingMenu rightMenu;
        #endregion

        #region Life Cycle Method
        /// <summary>
        /// 레이아웃, 액션 바, 오른쪽 슬라이딩 메뉴를 설정하고 프래그먼트 호스트로 등록한 뒤 첫 프래그먼트를 표시
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // A window feature has to be requested before SetContentView, otherwise Android
            // throws.
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.MainFrame);

            actionBar = FindViewById<LegacyBar.Library.Bar.LegacyBar>(Resource.Id.actionbar);
            // Blue header when online, red when offline; OnNetworkStatusChanged repeats this
            // choice whenever connectivity changes.
            actionBar.BackgroundColorRaw = AppGlobal.IsOnline() ? Resource.Color.header_menu_bg_blue : Resource.Color.header_menu_bg_red;
            menuAction = new TitleBarAction(Resource.Drawable.Peltatix_global_btn_submenu_001, OnMenuPressed);

            // Right-side menu that can be dragged from anywhere over the content; LoadSlidingMenu
            // switches its sliding on and off.
            rightMenu = new SlidingMenu(this) { Mode = MenuMode.Right, TouchModeAbove = TouchMode.Fullscreen, BehindOffset = 125, ShadowWidth = 15, ShadowDrawableRes = Resource.Drawable.shadow };
            rightMenu.AttachToActivity(this, SlideStyle.Content);
            rightMenu.SetMenu(Resource.Layout.MainFrameMenu);

            presenter = Mvx.Resolve<ICustomPresenter>();
            RegisterViewModelHosting(presenter);

            // On recreation the fragment manager restores the content fragment itself, so only a
            // fresh start opens the first screen.
            if (bundle == null)
                ShowFragment();
        }

        /// <summary>
        /// 상태 복원 시 현재 프래그먼트의 제목과 슬라이딩 메뉴를 다시 설정
        /// </summary>
        /// <param name="savedInstanceState"></param>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);

            // By now the fragment manager has put the saved fragment back, so the frame's current
            // fragment supplies the title and menu again.
            var viewModel = (MvxFragment)SupportFragmentManager.FindFragmentById(Resource.Id.contentFrame);
            if (viewModel.ViewModel != null)
            {
                var @base = (IVisibilityViewModel)viewModel.ViewModel;
                SetFrameTitle(@base.Title);
                var menu = viewModel.ViewModel as IMenuViewModel;
                LoadSlidingMenu(menu);
            }
        }

        /// <summary>
        /// 액티비티 재개 시 메시지 구독 및 네트워크 상태 변경 이벤트 핸들러 등록
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // Offline, only a warning is shown, its text chosen by FrameFragment, and nothing is
            // subscribed.
            if (!AppGlobal.IsOnline())
            {
                UiHelper.NotifyOffline(this, FrameFragment == MainFrameFragment.CommunicationList ? AppGlobal.Resources.GetString("No_internet_connection_Overview_disable") : AppGlobal.Resources.GetString("no_internet_create_emergency_warning"));
            }
            else
            {
                // Delivery on the main thread matters because both handlers touch views.
                exitToken = Messenger.SubscribeOnMainThread<ExitMessage>(OnExit);
                filterToken = Messenger.SubscribeOnMainThread<FilterMessage>(x => OnCloseSearch());

                NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChanged;
            }
        }
        /// <summary>
        /// 액티비티 일시 중지 시 메시지 구독 취소 및 네트워크 상태 변경 이벤트 핸들러 해제
        /// </summary>
        protected override void OnPause()
        {
            // The null checks cover a resume made while offline, when nothing was subscribed;
            // clearing the tokens stops a later pause from unsubscribing again.
            if (exitToken != null)
            {
                Messenger.Unsubscribe<ExitMessage>(exitToken);
                exitToken = null;
            }

            if (filterToken != null)
            {
                Messenger.Unsubscribe<FilterMessage>(filterToken);
                filterToken = null;
            }

            // Removing a handler that was never added to a C# event leaves the event unchanged.
            NetworkConnectionStatusUpdate.NetworkStatusChanged -= OnNetworkStatusChanged;

            base.OnPause();
        }
        #endregion

        #region Message Handler
        /// <summary>
        /// 네트워크 상태 변경 이벤트 핸들러
        /// - 액션 바 배경색 변경
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs args)
        {
            actionBar.BackgroundColorRaw = args.isConnect ? Resource.Color.header_menu_bg_blue : Resource.Color.header_menu_bg_red;
            // Forces a redraw so the new background shows at once.
            actionBar.Invalidate();
        }
        #endregion

        #region IFragmentHost 
        /// <summary>
        /// 프래그먼트를 표시 요청 처리
        /// </summary>
        /// <param name="request">뷰모델 요청</param>
        /// <returns>프래그먼트 표시 성공 여부</returns>
        public bool Show(MvxViewModelRequest request)
        {
            UiHelper.Hide(rightMenu);
            GlobalHelper.HideKeyboard(this);

            // While offline the request is dropped with a warning and the current fragment stays
            // in place.
            if (!AppGlobal.IsOnline())
            {
                UiHelper.NotifyOffline(this, AppGlobal.Resources.GetString("No_internet_connection_Overview_disable"));
            }
            else
            {
                // The view model is loaded before the fragment check, and it goes unused when no
                // fragment is swapped in.
                var viewModel = ViewModelLoader.LoadViewModel(request, null);
                MvxFragment fragment = GetFragmentTypeFromViewModel(request);

                var content =  SupportFragmentManager.FindFragmentById(Resource.Id.contentFrame);

                // A fragment is swapped in only if the type name maps to one and its class differs
                // from the current content's; asking for CommunicationView while
                // CommunicationDetail is shown leaves the frame as it is.
                if (fragment != null && (content == null || fragment.GetType() != content.GetType()))
                {
                    fragment.ViewModel = viewModel;
                    // GetAddToBackStack is evaluated as an argument before the replace, so it
                    // still sees the old content fragment.
                    UiHelper.ReplaceFragment(SupportFragmentManager, Resource.Id.contentFrame, fragment, GetAddToBackStack(request));
                    SetFrameTitle(((IVisibilityViewModel)fragment.ViewModel).Title);

                    var menu = fragment.ViewModel as IMenuViewModel;
                    LoadSlidingMenu(menu);
                }
            }
           
            // Returns true on every path, including offline and unmapped requests.
            return true;
        }
        /// <summary>
        /// 종료 요청 처리
        /// </summary>
        public void Exit() { OnBackPressed(); }
        #endregion

        #region Method 
        /// <summary>
        /// 뷰모델과 프래그먼트 간의 매핑을 등록
        /// </summary>
        /// <param name="presenter"></param>
        public void RegisterViewModelHosting(ICustomPresenter presenter)
        {
            // Registers this activity as host for eleven view model types; each Register call
            // returns an object that accepts the next one.
            presenter.Register<CommunicationListView>(this)
                     .Register<CommunicationView>(this)
                     .Register<CriteriaView>(this)
                     .Register<EmergencyMessageView>(this)
                     .Register<MainMenuView>(this)
                     .Register<CreateCompleteView>(this)
                     .Register<StatisticsView>(this)
                     .Register<ContactRecipientListView>(this)
                     .Register<EmployeeRecipientListView>(this)
                     .Register<ContactRecipientDetailView>(this)
                     .Register<EmployeeRecipientDetailView>(this);
        }
        /// <summary>
        /// 뒤로가기 버튼 처리
        /// </summary>
        public override void OnBackPressed()
        {
            GlobalHelper.HideKeyboard(this);

            // An open menu takes the back press: it is closed and nothing else happens.
            if (rightMenu.IsMenuShowing)
            {
                UiHelper.Hide(rightMenu);
                return;
            }
            // The current fragment is read before the base call pops the back stack, so it can
            // still be removed afterwards.
            var curr = (MvxFragment)SupportFragmentManager.FindFragmentById(Resource.Id.contentFrame);

            // Pops the last back-stack entry, or finishes the activity when there is none.
            base.OnBackPressed();

            // Fragment.Id is 0 when the fragment has no container or id, so only a fragment with a
            // positive id is removed.
            if (curr != null && curr.Id > 0)
            {
                UiHelper.RemoveFragment(this.SupportFragmentManager, curr);
            }

            // Whatever now sits in the frame gets its menu, menu selection and title refreshed, as
            // Show does for a new fragment.
            var next = (MvxFragment)SupportFragmentManager.FindFragmentById(Resource.Id.contentFrame);
            if (next != null)
            {
                var menu = next.ViewModel as IMenuViewModel;
                if (menu != null)
                {
                    LoadSlidingMenu(next.ViewModel as IMenuViewModel);
                    menu.SetMenuSelection();
                }
                SetFrameTitle(((IVisibilityViewModel)next.ViewModel).Title);
            }
        }

        /// <summary>
        /// 뷰모델 타입에 따라 적절한 프래그먼트 반환
        /// </summary>
        /// <param name="request">뷰모델 요청</param>
        /// <returns>해당 뷰모델 타입에 매핑된 프래그먼트, 없으면 null 반환</returns>
        private MvxFragment GetFragmentTypeFromViewModel(MvxViewModelRequest request)
        {
            // Matches on the simple type name only; a name with no case gives null, which Show
            // treats as nothing to display.
            switch (request.ViewModelType.Name)
            {
                case "CommunicationListView":
                    return (MvxFragment)Activator.CreateInstance(typeof(EmergencyList));
                case "CommunicationView":
                    return (MvxFragment)Activator.CreateInstance(typeof(CommunicationDetail));
                case "CriteriaView":
                    return (MvxFragment)Activator.CreateInstance(typeof(CreateCommunicationCriteria));
                case "EmergencyMessageView":
                    return (MvxFragment)Activator.CreateInstance(typeof(CreateCommunicationMessage));
                case "CreateCompleteView":
                    return (MvxFragment)Activator.CreateInstance(typeof(CreateCompleted));
                case "StatisticsView":
                    return (MvxFragment)Activator.CreateInstance(typeof(Statistics));
                case "ContactRecipientListView":
                    return (MvxFragment)Activator.CreateInstance(typeof(ContactRecipientList));
                case "EmployeeRecipientListView":
                    return (MvxFragment)Activator.CreateInstance(typeof(EmployeeRecipientList));
                case "ContactRecipientDetailView":
                    return (MvxFragment)Activator.CreateInstance(typeof(ContactRecipientDetail));
                case "EmployeeRecipientDetailView":
                    return (MvxFragment)Activator.CreateInstance(typeof(EmployeeRecipientDetail));
                default:
                    return null;
            }
        }
        /// <summary>
        /// 뷰모델 타입에 따른 메뉴 프래그먼트 타입 반환
        /// </summary>
        /// <param name="viewModel">뷰모델</param>
        /// <returns>해당 뷰모델 타입에 매핑된 메뉴 프래그먼트, 없으면 null 반환</returns>
        private MvxFragment GetMenuTypeFromViewModel(IMvxViewModel viewModel)
        {
            // Uses the runtime type name of the menu view model; only FilterMenuView and
            // DetailMenuView have a menu fragment here.
            switch (viewModel.GetType().Name)
            {
                case "FilterMenuView":
                    return (MvxFragment)Activator.CreateInstance(typeof(FilterMenuFragment));
                case "DetailMenuView":
                    return (MvxFragment)Activator.CreateInstance(typeof(DetailMenuFragment));
                default:
                    return null;
            }
        }
        /// <summary>
        /// 프래그먼트 배계스택 추가 여부
        /// </summary>
        /// <param name="request">뷰모델 요청</param>
        /// <returns>스택 추가 여부</returns>
        private bool GetAddToBackStack(MvxViewModelRequest request)
        {
            // The listed screens are pushed so Back returns to the screen that opened them; any
            // other screen replaces the content without a history entry.
            switch (request.ViewModelType.Name)
            {
                case "EmergencyMessageView":
                case "ContactRecipientListView":
                case "EmployeeRecipientListView":
                case "ContactRecipientDetailView":
                case "EmployeeRecipientDetailView":
                    return true;
                case "CommunicationView":
                    // CommunicationView is stacked only when it is opened from the list, so list
                    // then detail can go back to the list, while a detail opened from any other
                    // screen replaces it.
                    var currentFragment = (MvxFragment)SupportFragmentManager.FindFragmentById(Resource.Id.contentFrame);
                    return currentFragment.ViewModel.GetType().Name == "CommunicationListView";
                default:
                    return false;
            }
        }
        /// <summary>
        /// 프레임의 제목 설정
        /// </summary>
        /// <param name="title">설정할 제목</param>
        /// <param name="gone">제목이 없을 때 뷰를 숨길지 여부</param>
        private void SetFrameTitle(string title, bool gone = true)
        {
            // A null or empty title passes false to ToVisibility together with gone, which decides
            // how the bar is hidden.
            actionBar.Visibility = UiHelper.ToVisibility(!string.IsNullOrEmpty(title), gone);
            actionBar.Title = title;
        }
        /// <summary>
        /// 종료 메시지 처리
        /// </summary>
        /// <param name="msg"></param>
        private void OnExit(ExitMessage msg)
        {
            // The activity is finished first, and Home is then started from it.
            Finish();
            base.StartActivity(typeof(Home));
        }
        /// <summary>
        /// 검색 창을 닫음
        /// </summary>
        private void OnCloseSearch()
        {
            UiHelper.Hide(rightMenu);
            GlobalHelper.HideKeyboard(this);
        }
        /// <summary>
        /// 슬라이딩 메뉴를 로드하고 표시
        /// </summary>
        /// <param name="menu">메뉴 뷰모델</param>
        private void LoadSlidingMenu(IMenuViewModel menu)
        {
            // All title-bar actions are cleared on each call, so the menu button appears only when
            // it is added again below.
            actionBar.RemoveAllActions();

            if (menu == null)
            {
                rightMenu.IsSlidingEnabled = false;
                actionBar.RemoveAction(menuAction);
            }
            else
            {
                // The menu fragment goes into the rightMenu container without a back-stack entry,
                // so Back never undoes a menu change.
                var menuFragment = GetMenuTypeFromViewModel(menu.MenuView);
                menuFragment.ViewModel = menu.MenuView;
                UiHelper.ReplaceFragment(SupportFragmentManager, Resource.Id.rightMenu, menuFragment, false);

                rightMenu.IsSlidingEnabled = true;
                actionBar.AddAction(menuAction);
            }
        }
        /// <summary>
        /// 메인 프레임 프래그먼트를 표시
        /// </summary>
        private void ShowFragment()
        {
            // Any value other than these two cases opens no screen.
            switch (FrameFragment)
            {
                case MainFrameFragment.CommunicationList:
                    ViewModel.ShowCommunicationList();
                    break;
                case MainFrameFragment.CommunicationCriteria:
                    ViewModel.ShowCreateCommunicationWizard();
                    break;
            }
        }
        /// <summary>
        /// 메뉴 버튼 클릭 시 슬라이딩 메뉴를 토글
        /// </summary>
        private void OnMenuPressed()
        {
            // Does nothing while sliding is disabled, which is when the current view model has no
            // menu.
            if (rightMenu.IsSlidingEnabled)
            {
                if (rightMenu.IsMenuShowing) UiHelper.Hide(rightMenu);
                else rightMenu.ShowMenu(true);
            }
        }
        #endregion
    }
}
