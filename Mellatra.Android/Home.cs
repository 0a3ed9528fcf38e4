/*
 * Runs the home screen: a menu of tiles (my work, overview, create, search, asset scan), the
 * signed-in user's work count, and a geo-dispatch availability header, with taps routed to other
 * activities. OnCreate finds and labels the views, resolves the geo-dispatch service, starts its
 * config fetch, then checks email verification and notification permission. OnResume sets tile
 * visibility, attaches the click and data-sync handlers that OnPause detaches, and handles extras
 * on the launching intent. Resume, regained focus and reconnects all call UpdateGeoDispatchHeader,
 * whose result (the header's visibility) NotifyGPSError reads to decide whether to warn about
 * missing location access.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Mellatra.Android.Services;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;
using Cirrious.CrossCore;
using Mellatra.Core;
using Android;

namespace Mellatra.Android
{
    /// <summary>
    /// Portrait only, and SingleTop so that launching Home while it is already on top reuses the
    /// existing instance.
    /// </summary>
    [Activity(Label = "Home", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class Home : HomeMenu
    {
        /// <summary>
        /// Boolean intent extra key; when the extra is true, CheckIdpInitiated shows the
        /// active-session message on resume.
        /// </summary>
        public static string KEY_INTENT_IDP_INITIATED_FLAG = "idp_init_already_logged_in_user_flag";
        /// <summary>
        /// Set when the location-access warning dialog is shown, so regained focus does not show it
        /// again; cleared in OnPause and whenever the geo-dispatch header becomes visible.
        /// </summary>
        bool gpsErrorNotified = false;
        /// <summary>
        /// Summary view inside the my-work tile that UpdateWorkCount fills with the total.
        /// </summary>
        private TextView myWorkCountView;

        /// <summary>
        /// Tile roots share the same child ids (widget_title, widget_summery, widget_counter_bg,
        /// widget_icon_image), so OnCreate configures each tile by searching inside its own root.
        /// </summary>
        private View myWorkButton;
        private View overviewButton;       
        private View createButton;
        private View searchButton;
        private View assetTagButton;
        private TextView noInternetText;
        /// <summary>
        /// Resolved from the container in OnCreate; every geo-dispatch check and action in this
        /// class goes through this instance.
        /// </summary>
        private GeoDispatchService geoDispatchService;
        private LinearLayout geoDispatchHeader;
        /// <summary>
        /// Offline container; UpdateNetworkStatus toggles it, and the visible-header branch of
        /// UpdateGeoDispatchHeader hides it with Gone.
        /// </summary>
        LinearLayout noConnectionLayout;

        /// <summary>
        /// Availability selector; Radio2Status turns its checked id into an EmployeeStatus and
        /// Status2Radio does the reverse.
        /// </summary>
        private RadioGroup geoDispatchStatusGroup;
        private RadioButton geoDispatchStatusAvailableRadio;
        private RadioButton geoDispatchStatusBreakRadio;
        private RadioButton geoDispatchStatusUnAvailableRadio;
        private TextView geoDispatchStatusText;

        /// <summary>
        /// Connectivity receiver registered in OnCreate; both its instance event and the static
        /// NetworkStatusChanged event lead to OnNetworkStatusChangeHome.
        /// </summary>
        private NetworkConnectionStatusUpdate _networkConnectionStatusUpdate;
        /// <summary>
        /// Dialog shown while a notification-tap sync and navigation runs; StopShowProgress closes
        /// it.
        /// </summary>
        private ProgressDialog notificationPorgressDialog;
        /// <summary>
        /// Request code sent with the notification permission request and matched in
        /// OnRequestPermissionsResult.
        /// </summary>
        int notificationPermissionCode = 100;

        protected override void OnCreate(Bundle bundle)
        {
            // The content layout is assigned before the base call; the FindViewById calls below
            // need that layout's views to exist once base.OnCreate returns.
            contentLayout = Resource.Layout.HomeContent_Layout;
            base.OnCreate(bundle);

            this.SetHeaderBackgroundColor(Resource.Color.header_background, null);
            this.hideBackButton();
            _networkConnectionStatusUpdate = new NetworkConnectionStatusUpdate();
            _networkConnectionStatusUpdate.OnNetworkStatusChanged += OnNetworkStatusChangeHome;
            // Registered on the application context for the standard connectivity-change
            // broadcast.
            global::Android.App.Application.Context.RegisterReceiver(_networkConnectionStatusUpdate, new IntentFilter(ConnectivityManager.ConnectivityAction));
            // The static event is subscribed as well, so a status change raised through either
            // path reaches the same handler.
            NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChangeHome;
            this.noInternetText = FindViewById<TextView>(Resource.Id.status_no_connection);
            noInternetText.Text = AppGlobal.Resources.GetString("no_internet");
            myWorkButton = FindViewById(Resource.Id.witget_icon_my_work);
            var text = myWorkButton.FindViewById<TextView>(Resource.Id.widget_title);
            // The title is upper-cased after the localized lookup.
            text.Text = AppGlobal.Resources.GetString("My_Work").ToUpper();
            myWorkCountView = myWorkButton.FindViewById<TextView>(Resource.Id.widget_summery);
            overviewButton = FindViewById(Resource.Id.witget_icon_overview);
            // The overview, create, search and scan tiles carry no counter, so their counter
            // background and summary are hidden, leaving only icon and title.
            overviewButton.FindViewById(Resource.Id.widget_counter_bg).Visibility = ViewStates.Gone;
            overviewButton.FindViewById(Resource.Id.widget_summery).Visibility = ViewStates.Gone;
            overviewButton.FindViewById<ImageView>(Resource.Id.widget_icon_image).SetImageResource(Resource.Drawable.ic_overview);
            overviewButton.FindViewById<TextView>(Resource.Id.widget_title).Text = AppGlobal.Resources.GetString("Overview").ToUpper();

            createButton = FindViewById(Resource.Id.witget_icon_create);
            createButton.FindViewById(Resource.Id.widget_counter_bg).Visibility = ViewStates.Gone;
            createButton.FindViewById(Resource.Id.widget_summery).Visibility = ViewStates.Gone;
            createButton.FindViewById<ImageView>(Resource.Id.widget_icon_image).SetImageResource(Resource.Drawable.ic_create_blue);
            createButton.FindViewById<TextView>(Resource.Id.widget_title).Text = AppGlobal.Resources.GetString("Create").ToUpper();

            searchButton = FindViewById(Resource.Id.witget_icon_search);
            searchButton.FindViewById(Resource.Id.widget_counter_bg).Visibility = ViewStates.Gone;
            searchButton.FindViewById(Resource.Id.widget_summery).Visibility = ViewStates.Gone;
            searchButton.FindViewById<ImageView>(Resource.Id.widget_icon_image).SetImageResource(Resource.Drawable.ic_search);
            searchButton.FindViewById<TextView>(Resource.Id.widget_title).Text = AppGlobal.Resources.GetString("Search").ToUpper();

            assetTagButton = FindViewById(Resource.Id.witget_icon_asset_scan);
            assetTagButton.FindViewById(Resource.Id.widget_counter_bg).Visibility = ViewStates.Gone;
            assetTagButton.FindViewById(Resource.Id.widget_summery).Visibility = ViewStates.Gone;
            assetTagButton.FindViewById<ImageView>(Resource.Id.widget_icon_image).SetImageResource(Resource.Drawable.ic_scan_blue);
            assetTagButton.FindViewById<TextView>(Resource.Id.widget_title).Text = AppGlobal.Resources.GetString("scan").ToUpper();

            // Invisible rather than Gone, so a hidden scan tile still keeps its place in the tile
            // layout.
            if (VisibilityExtension.IsAssetTagVisible())
            {
                assetTagButton.Visibility = ViewStates.Visible;
            }
            else
            {
                assetTagButton.Visibility = ViewStates.Invisible;
            }
            geoDispatchService = Mvx.Resolve<Mellatra.Core.Infrastructure.IGeoDispatchService>() as GeoDispatchService;
            // The fetch is started but not awaited, so UpdateGeoDispatchHeader below runs with
            // whatever configuration the service holds at that moment.
            geoDispatchService.FetchConfig().ConfigureAwait(continueOnCapturedContext: false);
            geoDispatchHeader = this.FindViewById<LinearLayout>(Resource.Id.geo_dispatch_header_linear_layout);
            geoDispatchStatusGroup = FindViewById<RadioGroup>(Resource.Id.geo_dispatch_status_radio_group);
            geoDispatchStatusAvailableRadio = FindViewById<RadioButton>(Resource.Id.geo_dispatch_status_available_radio);
            geoDispatchStatusBreakRadio = FindViewById<RadioButton>(Resource.Id.geo_dispatch_status_break_radio);
            geoDispatchStatusUnAvailableRadio = FindViewById<RadioButton>(Resource.Id.geo_dispatch_status_unavailable_radio);
            geoDispatchStatusText = FindViewById<TextView>(Resource.Id.geo_dispatch_status_text);
            // All geo-dispatch labels come from the localized resource strings.
            geoDispatchStatusText.Text = AppGlobal.Resources.GetString("geo_status_label");
            geoDispatchStatusAvailableRadio.Text = AppGlobal.Resources.GetString("geo_status_available");
            geoDispatchStatusBreakRadio.Text = AppGlobal.Resources.GetString("geo_status_break");
            geoDispatchStatusUnAvailableRadio.Text = AppGlobal.Resources.GetString("geo_status_unavailable");
            noConnectionLayout = FindViewById<LinearLayout>(Resource.Id.no_connection_layout);
            // The first header evaluation happens here; OnResume and later events evaluate it
            // again.
            UpdateGeoDispatchHeader();
            FetchEmailVerificationFlag();
            CheckNotificationPermission();

        }
        protected override void OnResume()
        {
            // Visibility of tiles is recomputed on every resume, so changes in user rights or
            // settings take effect when the screen returns.
            base.OnResume();

            createButton.Visibility = UiHelper.ToVisibility(VisibilityExtension.ShowCreateTile());
            overviewButton.Visibility = UiHelper.ToVisibility(VisibilityExtension.ShowOverviewTile());

            // The search tile depends only on whether the user may view portfolio data.
            searchButton.Visibility = UiHelper.ToVisibility(AppGlobal.User.CanViewPortfolioData);
            SetHeaderTitle(AppGlobal.User.RealName);

            // Handlers attached here are removed in OnPause, so each resume leaves exactly one
            // subscription per event.
            myWorkButton.Click += OnMyWorkClick;
            overviewButton.Click += OnOverviewClick;
            createButton.Click += OnCreateClick;
            searchButton.Click += OnSearchClick;
            assetTagButton.Click += OnAssetScanClick;
            // Click is used instead of the group's check-change event, so the programmatic Check
            // in UpdateGeoDispatchHeader does not send a status update back.
            geoDispatchStatusAvailableRadio.Click += GeoDispatchStatusGroup_Click;
            geoDispatchStatusBreakRadio.Click += GeoDispatchStatusGroup_Click;
            geoDispatchStatusUnAvailableRadio.Click += GeoDispatchStatusGroup_Click;

            UpdateWorkCount();

            AppGlobal.DataSync += OnDataSync;
            // The header is refreshed before location tracking is started or stopped from the
            // service's current status.
            UpdateGeoDispatchHeader();
            StartStopLocationTracking();
            // Intent extras are checked last, after handlers and header are in place.
            CheckIdpInitiated();
            CheckNotificationTapInitiated();
        }
        protected void OnNetworkStatusChangeHome(object sender, NetworkStatusChangedEventArgs e)
        {
            // The base handler runs first; only a reconnect also refreshes the offline banner and
            // the geo-dispatch header here.
            base.OnNetworkStatusChange(sender, e);
            if (e.isConnect)
            {
                UpdateNetworkStatus();
                UpdateGeoDispatchHeader();
            }
        }
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            // On each regained focus the banner and header are refreshed, and the location warning
            // is considered only if it has not been shown since the last pause or visible header.
            if (hasFocus)
            {
                UpdateNetworkStatus();
                UpdateGeoDispatchHeader();
                if (gpsErrorNotified == false)
                {
                    NotifyGPSError();
                }
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            AppGlobal.DataSync -= OnDataSync;
            myWorkButton.Click -= OnMyWorkClick;
            overviewButton.Click -= OnOverviewClick;
            createButton.Click -= OnCreateClick;
            searchButton.Click -= OnSearchClick;
            assetTagButton.Click -= OnAssetScanClick;
            geoDispatchStatusAvailableRadio.Click -= GeoDispatchStatusGroup_Click;
            geoDispatchStatusBreakRadio.Click -= GeoDispatchStatusGroup_Click;
            geoDispatchStatusUnAvailableRadio.Click -= GeoDispatchStatusGroup_Click;
            // Resetting the flag lets the warning appear again after the next resume.
            gpsErrorNotified = false;
        }

        private void CheckIdpInitiated()
        {
            // Missing extra reads as false, so a normal launch shows nothing.
            bool idpInitFlagFromNotification = Intent.GetBooleanExtra(KEY_INTENT_IDP_INITIATED_FLAG, false);
            if (idpInitFlagFromNotification)
            {
                UiHelper.ShowMessage(this, AppGlobal.Resources.GetString("Active_Session_Message"));
            }
        }

        /// <summary>
        /// Each call builds a new non-cancelable, indeterminate dialog and keeps it in the field
        /// for StopShowProgress; a null message is shown as empty text.
        /// </summary>
        [Obsolete]
        void ShowProgress(Context context, string message)
        {
            notificationPorgressDialog = new ProgressDialog(context, Resource.Style.AlertDialogCustomStyle);
            notificationPorgressDialog.SetCancelable(false);
            notificationPorgressDialog.SetIndeterminateDrawable(context.Resources.GetDrawable(Resource.Drawable.loading_progress_drawable));
            notificationPorgressDialog.Indeterminate = true;
            notificationPorgressDialog.SetMessage(message ?? string.Empty);
            notificationPorgressDialog.Show();
        }
        void StopShowProgress()
        {
            // Cancels only a dialog that exists and is showing, so calling this before
            // ShowProgress or twice has no effect.
            if (notificationPorgressDialog != null && notificationPorgressDialog.IsShowing)
            {
                notificationPorgressDialog.Cancel();
            }
        }

        /// <summary>
        /// Handles a launch from a tapped notification carrying woId and woType extras; returns
        /// when both are absent (empty type and id 0 or less). Offline, an OK dialog with the
        /// offline message is shown instead.
        /// </summary>
        [Obsolete]
        private void CheckNotificationTapInitiated()
        {
            var WorkOrderID = Intent.GetIntExtra("woId", 0);
            string WorkOrderType = Intent.GetStringExtra("woType");
            if (string.IsNullOrEmpty(WorkOrderType) && WorkOrderID <= 0)
            {
                return;
            }
            if (AppGlobal.IsOnline())
            {
                // The extras are removed before navigating, so a later resume with the same intent
                // does not open the work order again.
                Intent.RemoveExtra("woId");
                Intent.RemoveExtra("woType");
                // Work runs on a pool thread; dialog calls are sent back with RunOnUiThread
                // because they touch views.
                Task.Run(async () =>
                {
                    RunOnUiThread(() => ShowProgress(this, AppGlobal.Resources.GetString("PM_Complete_Sync_Message")));
                    ForceSyncPush();
                    StartPushNotificationIntent(WorkOrderType, WorkOrderID);
                    RunOnUiThread((() => StopShowProgress()));
                });
            }
            else
            {
                UiHelper.Ok(this, $"{AppGlobal.Resources.GetString("offline_work_order_message")}.", OnBackPressed);
            }

        }
        public async void ForceSyncPush()
        {
            // Asks the data sync service to push local changes.
            AppGlobal.DataSyncService.ForcePush();
        }

        /// <summary>
        /// Stores the id in GlobalHelper.WOId, then picks the screen: exactly "WorkOrderTr" opens
        /// the TR detail; any other type, null included, opens PMDetail in detail mode. Example:
        /// woType null, woId 42 starts PMDetail with extra woId 42.
        /// </summary>
        private void StartPushNotificationIntent(string woType, int woId)
        {
            GlobalHelper.WOId = woId;
            Intent intent = null;
            if (woType == "WorkOrderTr")
            {
                intent = Activities.TR.WoDetailActivity.CreateWoDetailIntent<Activities.TR.WoDetailActivity>(this, woId);
            }
            else
            {
                GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Detail);
                intent = new Intent(this, typeof(PMDetail));
                intent.PutExtra("woId", woId);
            }
            this.StartActivity(intent);
        }
        /// <summary>
        /// Empty body with no base call, so the back key does nothing on this screen; the offline
        /// dialog above also uses it as its callback.
        /// </summary>
        public override void OnBackPressed()
        {

        }

        private void OnDataSync(object sender, DataSyncEventArgs e)
        {
            // Only syncs carrying incoming work orders trigger a recount.
            if (e.IsWoIncoming())
            {
                UpdateWorkCount();
            }
        }

        private void OnLogoutClick(object sender, EventArgs e)
        {
            GlobalHelper.Logout(this);
        }

        private void OnInfoClick(object sender, EventArgs e)
        {
            this.StartActivity(typeof(HomeDetail));
        }

        private void OnCreateClick(object sender, EventArgs eventArgs)
        {
            // UiHelper decides which create screen fits the user.
            var screenType = UiHelper.CreateScreenToShow();

            //navigate if screen to show found
            if (screenType != null)
            {
                this.StartActivity(screenType);
            }
        }

        private void OnOverviewClick(object sender, EventArgs eventArgs)
        {
            // Overview is started through its own helper with WorkType.Manager, any other type
            // directly; null does nothing.
            var screenType = UiHelper.OverviewScreenToShow();

            if (screenType != null)
            {
                if (screenType == typeof(Overview))
                {
                    Overview.StartActivity(this, WorkType.Manager);
                }
                else
                {
                    this.StartActivity(screenType);
                }
            }
        }

        protected void OnSearchClick(object sender, EventArgs eventArgs)
        {
            this.StartActivity(typeof(SearchList));
        }

        protected void OnAssetScanClick(object sender, EventArgs eventArgs)
        {
            this.StartActivity(typeof(Activities.AssetTag.AssetScanActivity));
        }

        private void OnMyWorkClick(object sender, EventArgs eventArgs)
        {
            // My work opens the same Overview screen, but with WorkType.Mine.
            LoadList(WorkType.Mine);
        }

        private void GeoDispatchStatusGroup_Click(object sender, EventArgs e)
        {
			// The service call runs on a pool thread, off the click handler.
			Task.Run(async () => { await UpdateGeoDispatchStatus(); });
        }

        void CheckNotificationPermission()
        {
            // Notification posting needs a runtime permission only from Android 13 (Tiramisu);
            // older versions request nothing.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Tiramisu)
            {
                if (UiHelper.RequestAppPermissions(this, new string[] { Manifest.Permission.PostNotifications }, notificationPermissionCode) == Permission.Granted)
                {
                    Log.Debug("NotificationPermission", "Permission Granted");
                }
            } else
            {
                Log.Debug("NotificationPermission", "Permission not required");
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            // All over an empty grantResults is true, so an empty result counts as granted.
            var IsAllPermissionGranted = grantResults.All(p => p == Permission.Granted);
            // A different request code or any denied entry shows the permission error dialog.
            if (requestCode == notificationPermissionCode && IsAllPermissionGranted)
            {
                Log.Debug("NotificationPermission", "Permission Granted");
            } else {
                var cancelText = AppGlobal.Resources.GetString("CANCEL");
                var title = AppGlobal.Resources.GetString("notification_permission_message");
                UiHelper.ShowPermissionsError(this, title, null, cancelText, null, false);
            }
        }

        private async Task UpdateGeoDispatchStatus()
        {
            try
            {
                // The status sent is read from the radio group when the task runs; an
                // AggregateException is caught and ignored, other exceptions leave the task.
                await geoDispatchService.UpdateStatus(Radio2Status(geoDispatchStatusGroup));
            }
            catch (AggregateException)
            {
            }
        }

        private void LoadList(WorkType workType)
        {
            Intent myIntent = new Intent(this, typeof(Overview));
            // The work type is stored as an enum extra under the "WorkType" key through UiHelper.
            UiHelper.PutExtraEnum(myIntent, "WorkType", workType);
            StartActivity(myIntent);
        }

        /// <summary>
        /// Online hides the no-internet text and container with Invisible; offline shows both.
        /// Callers run this before UpdateGeoDispatchHeader, which may then hide the container with
        /// Gone.
        /// </summary>
        private void UpdateNetworkStatus()
        {
            // going online
            if (AppGlobal.IsOnline())
            {
                noInternetText.Visibility = ViewStates.Invisible;
                FindViewById(Resource.Id.no_connection_layout).Visibility = ViewStates.Invisible;
            }

            // going offline
            else
            {
                noInternetText.Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.no_connection_layout).Visibility = ViewStates.Visible;
            }
        }
        private void UpdateWorkCount()
        {
            // The total is loaded asynchronously and the callback writes it as text, e.g. 7
            // becomes "7".
            UiHelper.DataBindAsync<int>(this,
                  Mellatra.Core.Data.Common.GetMyWorkTotal(),
                  (totalWork) =>
                  {
                      var workCount = totalWork.ToString();
                      myWorkCountView.Text = workCount;
                  }
            );
        }

        /// <summary>
        /// The header is shown only when the app is online and the service reports the feature
        /// available, enabled, permission granted and location services on; if any one fails, the
        /// header is hidden and the service stopped.
        /// </summary>
        private void UpdateGeoDispatchHeader()
        {
            // check if the geo tracking should be turned on
            if (AppGlobal.IsOnline() &&
                geoDispatchService.FeatureAvailable &&
                geoDispatchService.Enabled &&
                geoDispatchService.PermissionGranted &&
                geoDispatchService.LocationServicesEnabled)
            {
                geoDispatchHeader.Visibility = ViewStates.Visible;
                // The radio is set from the service's current status so the UI matches it.
                geoDispatchStatusGroup.Check(Status2Radio(geoDispatchService.EmployeeStatus));
                noConnectionLayout.Visibility = ViewStates.Gone;
                gpsErrorNotified = false;
                geoDispatchService.Start();
                // Shift notifications are cancelled and then scheduled again on every call of this
                // branch.
                geoDispatchService.CancelAllShiftNotifications();
                geoDispatchService.ScheduleShiftNotifications();
            }

            // turn geo tracking off
            else
            {
                geoDispatchHeader.Visibility = ViewStates.Gone;
                geoDispatchService.Stop();
            }
        }

        private EmployeeStatus Radio2Status(RadioGroup radioGroup)
        {
            var checkedRadioId = radioGroup.CheckedRadioButtonId;
            // Any other id, including -1 when nothing is checked, falls through to Unavailable.
            if (checkedRadioId == Resource.Id.geo_dispatch_status_available_radio)
                return EmployeeStatus.Available;
            if (checkedRadioId == Resource.Id.geo_dispatch_status_break_radio)
                return EmployeeStatus.Break;
            return EmployeeStatus.Unavailable;
        }

        private int Status2Radio(EmployeeStatus status)
        {
            // Statuses other than Available and Break select the unavailable radio.
            switch (status)
            {
                case EmployeeStatus.Available:
                    return Resource.Id.geo_dispatch_status_available_radio;

                case EmployeeStatus.Break:
                    return Resource.Id.geo_dispatch_status_break_radio;
                default:
                    return Resource.Id.geo_dispatch_status_unavailable_radio;
            }
        }

        private void StartStopLocationTracking()
        {
            // Available and Break both keep location updates running; any other status stops them.
            // In this class it runs only from OnResume.
            if (geoDispatchService.EmployeeStatus == EmployeeStatus.Available ||
                    geoDispatchService.EmployeeStatus == EmployeeStatus.Break)
            {
                geoDispatchService.StartLocationUpdates();
            }
            else
            {
                geoDispatchService.StopLocationUpdates();
            }
        }
        private void NotifyGPSError()
        {
            string message = string.Empty;
            var showGotoSettingsButton = false;
            var permissionError = false;

            // Warns only when the feature is available and enabled yet the header is hidden,
            // meaning another header condition failed. If the header is hidden only because the
            // device is offline, no message is chosen, no dialog appears and the flag stays false.
            if (geoDispatchService.FeatureAvailable &&
                geoDispatchService.Enabled &&
                geoDispatchHeader.Visibility == ViewStates.Gone)
            {
                // Missing permission takes priority over disabled location services and leads to
                // app settings rather than location settings.
                if (!geoDispatchService.PermissionGranted)
                {
                    message = AppGlobal.Resources.GetString("geo_perm_denied_error_android");
                    showGotoSettingsButton = true;
                    permissionError = true;
                }
                else if (!geoDispatchService.LocationServicesEnabled)
                {
                    // With location services off, power-saving mode selects a different message.
                    if (geoDispatchService.LocationPowerSavingEnabled)
                    {
                        message = AppGlobal.Resources.GetString("geo_notify_power_saving_on");
                    } else
                    {
                        message = AppGlobal.Resources.GetString("geo_perm_services_error");
                    }
                    showGotoSettingsButton = true;
                }

                if (showGotoSettingsButton)
                {
                    gpsErrorNotified = true;
                    // The first callback turns geo-dispatch off, saves the config without
                    // awaiting, stops the service and resets the radio; the callback given after
                    // the open_settings label opens app settings for a permission problem and
                    // location settings otherwise.
                    UiHelper.NotifyErrorWithOption(this, message, () =>
                        {
                            geoDispatchService.Enabled = false;
                            geoDispatchService.UpdateConfig().ConfigureAwait(continueOnCapturedContext: false);
                            geoDispatchService.Stop();
                            geoDispatchStatusGroup.Check(Status2Radio(geoDispatchService.EmployeeStatus));
                        },
                        AppGlobal.Resources.GetString("open_settings"),
                        () =>
                        {
                            if (permissionError)
                            {
                                geoDispatchService.OpenAppSettings();
                            }
                            else
                            {
                                geoDispatchService.OpenGpsSettings();
                            }
                        });
                }
            }
        }

        private void FetchEmailVerificationFlag()
        {
            // Nothing is checked while offline.
            if (AppGlobal.IsOnline())
            {
                Mellatra.Core.Data.SSOEmailVerification
                    .RequiresVerification()
                    .ContinueWith((x) =>
                    {
                        // A failed check is ignored and leaves the stored flag as it is.
                        if (x.IsFaulted == true)
                        {
                            return;
                        }
                        if (x.Result == true)
                        {
                            // The login update must finish before navigation is attempted.
                            Mellatra.Core.Data.Users.LoginUpdate().Wait();
                            NavigateToSSOVerificationPage();
                        }
                        else
                        {
                            SharedpreferenceHelper.ClearSSOVerificationFlag();
                        }
                    });
            }
        }

        protected void NavigateToSSOVerificationPage()
        {
            long currentTimeStamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();

            long emailVerificationTimer = SharedpreferenceHelper.GetEmailVerificationTimer();

            // Opens verification only when now is strictly later than the stored timer in Unix
            // milliseconds, e.g. now 1,000,500 and timer 1,000,000 opens it; equal values do not.
            if(currentTimeStamp > emailVerificationTimer)
            {
                this.StartActivity(typeof(Activities.Main.EmailVerificationActivity));
            } 
        }
    }
}
