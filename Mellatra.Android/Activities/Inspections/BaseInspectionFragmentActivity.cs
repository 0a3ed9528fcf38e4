/*
 * Base for the inspection screens: once the view model is set, it lays out the screen and builds a
 * title bar and, if wanted, a right-hand sliding menu. While the screen is in the foreground, it
 * also follows app-wide messages and the network status. OnViewModelSet builds the screen.
 * OnResume subscribes to exit and menu-selection messages and to the network event, and tells the
 * view model it resumed; OnPause undoes each of these steps. Subclasses supply Title and
 * LayoutResourceID. They may also override the Show flags, the bar color and the navigation
 * targets that menu selections lead to.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Mellatra.Android.Activities.Base;
using Mellatra.Android.Activities.Inspections.MyWork;
using Mellatra.Core;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Message;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Fragging;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using LegacyBar.Library.BarActions;
using SlidingMenuSharp;

namespace Mellatra.Android.Activities.Inspections
{
    public abstract partial class BaseInspectionFragmentActivity : MvxFragmentActivity
    {

        protected LegacyBar.Library.Bar.LegacyBar actionBar;

        /// <summary>
        /// Resolved lazily on first use through the Messenger property; read it through that
        /// property.
        /// </summary>
        private IMvxMessenger? messenger = null;

        private IResourceProvider? _resourceContainer;

        /// <summary>
        /// Subclasses return the bar text, often through the string indexer below.
        /// </summary>
        protected abstract string Title
        {
            get;

        }

        protected WorkOrderTr? WorkOrder { get; set; }

        /// <summary>
        /// Bar color while online; OnResume and OnNetworkStatusChanged replace it with
        /// no_connection when offline.
        /// </summary>
        protected virtual int TitleBarColor
        {
            get { return Resource.Color.ourwork_titlebar; }
        }

        protected virtual bool ShowBackButton
        {
            get { return true; }
        }

        /// <summary>
        /// When false, OnViewModelSet skips SetupRightMenu, so rightMenu stays null, and
        /// LoadSlidingMenu takes its early-return path.
        /// </summary>
        protected virtual bool ShowMenuButton
        {
            get { return true; }
        }


        protected IMvxMessenger Messenger
        {
            get { messenger ??= Mvx.Resolve<IMvxMessenger>(); return messenger; }
        }

        /// <summary>
        /// Created only in SetupRightMenu; null on screens whose ShowMenuButton is false.
        /// </summary>
        protected SlidingMenu rightMenu;

        protected ActionLegacyBarAction menuAction;

        protected abstract int LayoutResourceID
        {
            get;
        }


        /// <summary>
        /// Non-null only between OnResume and OnPause; OnPause sets it back to null after
        /// unsubscribing.
        /// </summary>
        protected MvxSubscriptionToken? exitToken;

        protected MvxSubscriptionToken? menuSelectionToken;

        protected IResourceProvider ResourceContainer
        {
            get
            {

                _resourceContainer ??= Mvx.Resolve<IResourceProvider>();

                return _resourceContainer;
            }

        }

        /// <summary>
        /// Looks up a localized string by key, e.g. this["Details"] in subclasses that build their
        /// Title from it.
        /// </summary>
        public string this[string key]
        {
            get { return ResourceContainer.GetString(key); }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // The window feature must be requested before SetContentView, because Android rejects
            // feature requests once content has been added.
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            this.SetContentView(LayoutResourceID);
            // Runs before LoadSlidingMenu, which works on actionBar.
            this.SetupTitleBar();
            if (ShowMenuButton)
            {
                this.SetupRightMenu();
            }


            // A view model that does not implement IMenuViewModel arrives here as null, which
            // disables the menu.
            LoadSlidingMenu(ViewModel as IMenuViewModel);

        }

        protected override void OnResume()
        {

            base.OnResume();
            exitToken = Messenger.SubscribeOnMainThread<ExitMessage>(OnExit);

            menuSelectionToken = Messenger.SubscribeOnMainThread<NavigationMenuMessage>(OnMenuAction);

            // Colors the bar for the connection state at resume time, because status changes made
            // while paused were not delivered to this screen.
            actionBar.SetBackgroundResource(AppGlobal.IsOnline()?this.TitleBarColor:Resource.Color.no_connection);

            // Removed again in OnPause, so each resume adds one handler and each pause takes it
            // away.
            NetworkConnectionStatusUpdate.NetworkStatusChanged += this.OnNetworkStatusChanged;

            ((IVisibilityViewModel)ViewModel).IsResumed();

        }

        protected override void OnPause()
        {

            // Tokens are cleared after unsubscribing, so a second pause without a resume skips
            // these calls.
            if (exitToken != null)
            {
                Messenger.Unsubscribe<ExitMessage>(exitToken);
                exitToken = null;
            }

            if (menuSelectionToken != null)
            {
                Messenger.Unsubscribe<NavigationMenuMessage>(menuSelectionToken);
                menuSelectionToken = null;
            }


            // Closes the sliding menu so it is not still open when the screen comes back.
            UiHelper.Hide(this.rightMenu);
            NetworkConnectionStatusUpdate.NetworkStatusChanged -= this.OnNetworkStatusChanged;

            ((IVisibilityViewModel)ViewModel).IsPaused();

            base.OnPause();
        }


        protected virtual void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs args)
        {
            
            // Same color choice as in OnResume; Invalidate makes the bar redraw with the new
            // color.
            actionBar.BackgroundColorRaw = args.isConnect ? this.TitleBarColor : Resource.Color.no_connection;
            actionBar.Invalidate();
        }

        protected override void OnDestroy()
        {
            ((IVisibilityViewModel)ViewModel).IsDestroyed();

            base.OnDestroy();
        }

        protected virtual void SetupRightMenu()
        {

            // Right-side menu that opens with a swipe anywhere on the screen; BehindOffset leaves
            // 125 of the content showing beside the open menu.
            rightMenu = new SlidingMenu(this)
            {
                Mode = MenuMode.Right,
                TouchModeAbove = TouchMode.Fullscreen,
                BehindOffset = 125,
                ShadowWidth = 15,
                ShadowDrawableRes = Resource.Drawable.shadow,
            };

            rightMenu.AttachToActivity(this, SlideStyle.Content);



            // LoadSlidingMenu later fills the menu_frame container with the chosen fragment.
            rightMenu.SetMenu(Resource.Layout.MenuBottomInFragmentActivity);

        }

        protected virtual void LoadSlidingMenu(IMenuViewModel? menu)
        {

            // Clearing all actions first means that a second call does not add menuAction twice.
            actionBar.RemoveAllActions();
            if (menu == null || !ShowMenuButton)
            {
                // rightMenu is null when SetupRightMenu was skipped, hence the null checks.
                if (this.rightMenu != null)
                    this.rightMenu.IsSlidingEnabled = false;

                if (this.menuAction != null)
                    this.actionBar.RemoveAction(this.menuAction);
                return;
            }

            // The fragment is chosen by the runtime type name of MenuView and is given that same
            // view model before it is shown.
            var menuFragment = GetMenuTypeFromViewModel(menu.MenuView);
            menuFragment.ViewModel = menu.MenuView;
            UiHelper.ReplaceFragment(this.SupportFragmentManager, Resource.Id.menu_frame, menuFragment, false);
            this.rightMenu.IsSlidingEnabled = true;
            this.actionBar.AddAction(this.menuAction);
        }

        private MvxFragment GetMenuTypeFromViewModel(IMvxViewModel menuViewModel)
        {
            // Matching uses the simple class name, so any other view model type falls to the
            // default case and yields null.
            switch (menuViewModel.GetType().Name)
            {
                case "FilterMenuVM":
                    return new InspectionFilterMenu();
                case "NavigationMenuViewModel":
                    return new NavigationMenuFragment();
                case "PropertyInspectionMenuViewModel":
                    return new InspectionMenuFragment();
                default:
                    return null;
            }
        }

        protected virtual void OnExit(ExitMessage msg)
        {
            // Finishing takes this screen off the back stack as Home opens.
            Finish();
            StartActivity(typeof(Home));
        }

        protected virtual void OnMenuPressed()
        {
            // Toggles the menu, but only while LoadSlidingMenu has enabled sliding.
            if (this.rightMenu.IsSlidingEnabled)
            {
                if (this.rightMenu.IsMenuShowing)
                {
                    UiHelper.Hide(this.rightMenu);
                }
                else
                {
                    this.rightMenu.ShowMenu(true);
                }
            }
        }

        protected virtual void OnMenuAction(NavigationMenuMessage msg)
        {
            // Menu values not listed here are ignored.
            switch (msg.SelectedMenu)
            {
                case NavigationMenu.Create:
                    this.GoToCreate();
                    break;
                case NavigationMenu.Logout:
                    GlobalHelper.Logout(this);
                    break;
                case NavigationMenu.MyWork:
                    this.GoToMyWork();
                    break;
                case NavigationMenu.MyWorldInspectionView:
                    this.GoToOverview();
                    break;
                case NavigationMenu.Search:
                    this.GoToSearch();
                    break;
                case NavigationMenu.Tag:
                    this.GoToAssetScan();
                    break;
                case NavigationMenu.AppInfo:
                    this.GoToInfo();
                    break;
            }
        }

        protected virtual void GoToCreate()
        {
            // Finishes even when CreateScreenToShow returns null, in which case the user just
            // leaves this screen.
            Finish();
            var screen = UiHelper.CreateScreenToShow();
            if (screen != null)
                StartActivity(screen);
        }

        protected virtual void GoToMyWork()
        {
            Finish();
            Mellatra.Android.Overview.StartActivity(this, WorkType.Mine);
        }

        protected virtual void GoToOverview()
        {
            // Unlike GoToCreate, this does nothing at all when no screen is returned. The Overview
            // activity is started in manager mode through its own helper, and any other screen is
            // started by type.
            var screen = UiHelper.OverviewScreenToShow();
            if (screen != null)
            {
                Finish();
                if (screen == typeof(Mellatra.Android.Overview))
                    Mellatra.Android.Overview.StartActivity(this, WorkType.Manager);
                else
                    StartActivity(screen);
            }
        }

        protected virtual void GoToSearch()
        {
            Finish();
            StartActivity(typeof(SearchList));
        }

        protected virtual void GoToAssetScan()
        {
            Finish();
            StartActivity(typeof(Mellatra.Android.Activities.AssetTag.AssetScanActivity));
        }

        protected virtual void GoToInfo()
        {
            this.Finish();
            this.StartActivity(typeof(HomeDetail));
        }

        protected virtual void GoToIssuedList() {
            // ClearTop does not finish this screen; if MyWorksIssuedList is already in the task,
            // the activities above it are closed and it comes to the front.
            Intent intent = new Intent(this, typeof(MyWorksIssuedList));
            intent.AddFlags(ActivityFlags.ClearTop);
            this.StartActivity(intent);
        }
        protected virtual void BackToInspectionDetails() {
            // With ClearTop and the SingleTop launch mode that MyWorksInspectionDetail declares,
            // an existing instance is reused and gets the intent through OnNewIntent instead of
            // being recreated.
            Intent intent = new Intent(this, typeof(MyWorksInspectionDetail));
            intent.AddFlags(ActivityFlags.ClearTop);
            this.StartActivity(intent);
        }

    }
}
