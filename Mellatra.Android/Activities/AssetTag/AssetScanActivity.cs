/*
 * Scans asset barcodes (Code 128, Code 39 and QR) with the camera, looks up the equipment for each
 * decoded code and sends the user to an equipment detail screen, an assign-equipment screen or an
 * alert. OnCreate builds the views and subscribes to network changes, OnResume gets camera
 * permission and starts the preview, and OnPause and OnDestroy stop the camera. Each decode
 * arrives through the nested ZxingResultHandler, which stops the camera and hands the text to
 * validateAndGetEquipmentList. Most dialogs restart scanning through StartPicker on OK or on
 * cancel, because the activity is their cancel listener. IsScanning, paused, scannedCode and
 * locationFilter are shared across these paths.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Employees.Api.Models;
using EDMTDev.ZXingXamarinAndroid;
using Newtonsoft.Json;
using Serilog;
using ZXing;
using AlertDialog = Android.App.AlertDialog;
using Result = Android.App.Result;

namespace Mellatra.Android.Activities.AssetTag
{
    /// <summary>
    /// Runs as a single instance locked to portrait, and implements the dialog cancel listener so
    /// that dialogs which register it resume scanning when cancelled.
    /// </summary>
    [Activity(Label = "AssetScanActivity", LaunchMode = LaunchMode.SingleInstance,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class AssetScanActivity : ScreenMenu, IDialogInterfaceOnCancelListener
    {
        /// <summary>
        /// Request code passed to RequestPermissions and matched in OnRequestPermissionsResult; any
        /// other code is handed to the base class.
        /// </summary>
        private const int CameraPermissionRequest = 0;
        /// <summary>
        /// Set when the camera request is refused; while true,
        /// GrantCameraPermissionsThenStartScanning does not ask again. A later grant resets it to
        /// false.
        /// </summary>
        private bool deniedCameraAccess;
        /// <summary>
        /// Starts true and is false only between OnResume and OnPause, so permission and network
        /// callbacks start the camera or show dialogs only while the screen is visible.
        /// </summary>
        private bool paused = true;
        private ZXingScannerView scannerView;
        const int TIMER = 13;
        const int SCAN = 99;
        private Button flashBtn;
        private Button AutoFocusBtn;
        private ImageView btnFlash;
        private View header;
        TextView barcodeInstruction;
        TextView barcodeViewInstruction;
        /// <summary>
        /// The flash and autofocus toggles read their current state back from the button labels, so
        /// these texts double as the state values.
        /// </summary>
        private string FLASH_ON_TEXT = AppGlobal.Resources.GetString("flash_on");
        private string FLASH_OFF_TEXT = AppGlobal.Resources.GetString("flash_off");
        private string AF_ON_TEXT = AppGlobal.Resources.GetString("focus_auto");
        private string AF_OFF_TEXT = AppGlobal.Resources.GetString("focus_off");
        private NetworkConnectionStatusUpdate _networkConnectionStatusUpdate;
        private TextView noInternetText;
        /// <summary>
        /// Latest no-internet dialog, kept so that it can be dismissed before a new one replaces it
        /// and dialogs do not stack.
        /// </summary>
        AlertDialog alert;
        private object cancelAlertAndResume;
        /// <summary>
        /// Holds the last decoded code so that it can be forwarded to the assign-equipment screen.
        /// </summary>
        private string scannedCode = "";
        private Handler barcodeResultHandler;
        /// <summary>
        /// Permission-denied text plus the settings hint, separated by a blank line, shown over the
        /// scanner by maskScannerViewWithMessage.
        /// </summary>
        public static string camPermDenyMsg = AppGlobal.Resources.GetString("camera_permission_deny_message") + "\n\n" + AppGlobal.Resources.GetString("camera_permission_settings_text_android");
        public static string INTENT_KEY_ASSET_CODE = "key_to_pass_asset_code";

        /// <summary>
        /// Filter received from the assign-equipment screen in OnActivityResult and forwarded as
        /// JSON the next time that screen is opened. OnPause clears it, so only a filter received
        /// after the latest pause is forwarded.
        /// </summary>
        private LocationFilter locationFilter;

        protected override void OnCreate(Bundle bundle)
        {
            // Android requires RequestWindowFeature before any content is set, so the window
            // feature, fullscreen flag and contentLayout are all set ahead of base.OnCreate.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            contentLayout = Resource.Layout.AssetScanActivity;
            base.OnCreate(bundle);
            // Network changes reach OnNetworkStatusChanged through the receiver's instance event
            // and through the type's static event. OnDestroy removes both handlers and unregisters
            // the receiver.
            _networkConnectionStatusUpdate = new NetworkConnectionStatusUpdate();
            _networkConnectionStatusUpdate.OnNetworkStatusChanged += OnNetworkStatusChanged;
            // Created before the camera is started, because StartPicker passes this handler to the
            // scanner view.
            zxingResultHandler = new ZxingResultHandler(this);
            Application.Context.RegisterReceiver(_networkConnectionStatusUpdate, new IntentFilter(ConnectivityManager.ConnectivityAction));
            NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChanged;

            SetHeaderTitle(AppGlobal.Resources.GetString("Asset_Code_scan").ToUpper());
            SetHeaderBackgroundColor(Resource.Color.app_action_bar_color);
            header = FindViewById<RelativeLayout>(Resource.Id.header);
            SetDefaultMenuItem(5);

            // initViews must run first, since initCamSettings uses scannerView, flashBtn and
            // AutoFocusBtn.
            initViews();
            initCamSettings();
        }

        protected override void OnPause()
        {
            // The camera is stopped and paused is set, so that callbacks arriving in the
            // background do not restart it or open dialogs.
            locationFilter = null;
            base.OnPause();
            System.GC.Collect();
            StopScanning();
            System.Console.WriteLine("starting stopped!");
            paused = true;
        }

        /// <summary>
        /// Used on Android M and later. With no permission and no earlier denial, it requests the
        /// camera and the answer arrives in OnRequestPermissionsResult. After a denial it does
        /// nothing, and the mask from that denial stays visible.
        /// </summary>
        private void GrantCameraPermissionsThenStartScanning()
        {
            if (CheckSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
            {
                if (!deniedCameraAccess)
                {
                    var permissions = new string[] { Manifest.Permission.Camera };
                    RequestPermissions(permissions, CameraPermissionRequest);
                }
            }
            else
            {
                Log.Information("AssetScanActivity", "Scanning..");
                System.Console.WriteLine("starting scanning");
                StartPicker();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == CameraPermissionRequest)
            {
                // An empty grantResults array is treated as a denial. After a grant the camera
                // starts only when the screen is not paused.
                if ((grantResults.Length > 0) && (grantResults[0] == Permission.Granted))
                {
                    deniedCameraAccess = false;
                    if (!paused)
                    {
                        // Hides the mask. The text is still set, because the message is not empty.
                        maskScannerViewWithMessage(false, camPermDenyMsg);
                        StartPicker();
                        System.Console.WriteLine("starting scanning");
                    }
                }
                else
                {
                    deniedCameraAccess = true;
                    maskScannerViewWithMessage(true, camPermDenyMsg);
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        protected override void OnResume()
        {
            ScreenName = AnalyticsConstants.Screens.SCAN_ASSET_CODE;
            base.OnResume();
            SetHeaderBackgroundColor(Resource.Color.app_action_bar_color);
            paused = false;
            // Before Android M, permissions are granted at install time, so scanning starts
            // directly.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                GrantCameraPermissionsThenStartScanning();
            }
            else
            {
                StartPicker();
                System.Console.WriteLine("starting scanning");
            }

            // When offline, the camera that was just started is stopped again and the no-internet
            // dialog is shown. paused is already false at this point, so the dialog appears.
            if (!AppGlobal.IsOnline())
            {
                StopScanning();
                showNetworkError();
            }
        }

        protected override void OnDestroy()
        {
            // Undoes both subscriptions and the receiver registration made in OnCreate before base
            // teardown. The camera is stopped last.
            NetworkConnectionStatusUpdate.NetworkStatusChanged -= OnNetworkStatusChanged;
            _networkConnectionStatusUpdate.OnNetworkStatusChanged -= OnNetworkStatusChanged;
            Application.Context.UnregisterReceiver(_networkConnectionStatusUpdate);
            base.OnDestroy();
            StopScanning();
        }

        private void initViews()
        {
            flashBtn = FindViewById<Button>(Resource.Id.flash_btn);
            btnFlash = FindViewById<ImageView>(Resource.Id.btnFlash);
            btnFlash.Click += OnFlashTapped;

            AutoFocusBtn = FindViewById<Button>(Resource.Id.autofocusBtn);
           
            AutoFocusBtn.Click += OnAutoFocusTapped;

            scannerView = FindViewById<ZXingScannerView>(Resource.Id.scanner_view);
            barcodeViewInstruction = FindViewById<TextView>(Resource.Id.barcodeViewInstruction);
            barcodeInstruction = FindViewById<TextView>(Resource.Id.barcodeInstruction);
            // Both instruction labels show the same text.
            barcodeViewInstruction.Text = AppGlobal.Resources.GetString("align_barcode_inside_box");
            barcodeInstruction.Text = AppGlobal.Resources.GetString("align_barcode_inside_box");
        }

        private void initCamSettings()
        {
            // Initial state is flash off and autofocus on, with labels to match, and decoding is
            // limited to three formats.
            scannerView.Flash = false;
            flashBtn.Text = FLASH_OFF_TEXT;
            scannerView.SetAutoFocus(true);
            AutoFocusBtn.Text = AF_ON_TEXT;
            scannerView.SetFormats(new System.Collections.Generic.List<BarcodeFormat> { BarcodeFormat.CODE_128, BarcodeFormat.CODE_39, BarcodeFormat.QR_CODE });
        }

        private void OnAutoFocusTapped(object sender, EventArgs e)
        {


            // The label decides the action. If it equals AF_ON_TEXT, autofocus is turned off and
            // the label becomes AF_OFF_TEXT; any other text turns it on.
            if (AutoFocusBtn.Text.Equals(AF_ON_TEXT))
            {
                scannerView.SetAutoFocus(false);
                AutoFocusBtn.Text = AF_OFF_TEXT;
            }
            else
            {
                scannerView.SetAutoFocus(true);
                AutoFocusBtn.Text = AF_ON_TEXT;
            }
        }

        private void OnFlashTapped(object sender, EventArgs e)
        {
           
            // Both branches call ToggleFlash and differ only in the label they set. The label
            // matches the torch as long as the flash starts off and changes only through this
            // handler, which is wired to the btnFlash image.
            if (flashBtn.Text.Equals(FLASH_OFF_TEXT))
            {
                scannerView.ToggleFlash();
                flashBtn.Text = FLASH_ON_TEXT;
            }
            else
            {
                scannerView.ToggleFlash();
                flashBtn.Text = FLASH_OFF_TEXT;
            }
        }

        private void StartTimer()
        {
            // Clears any pending TIMER message before posting a new one 5000 ms later, so at most
            // one is queued.
            barcodeResultHandler.RemoveMessages(TIMER);
            barcodeResultHandler.SendEmptyMessageDelayed(TIMER, 5000);
        }

        private void validateAndGetEquipmentList(string barcode)
        {
            // The loading indicator is shown before the lookup. The lookup runs only for a
            // non-empty code.
            UiHelper.StartLoading(this, AppGlobal.Resources.GetString("loading"));
            this.scannedCode = barcode;

            if (barcode != null && !string.IsNullOrEmpty(barcode))
            {
                PmWorkOrders.GetEquipmentsForAssetTag(barcode)
                  .ContinueWith(x =>
                  {
                      UiHelper.StopLoading(this);
                      if (x.IsFaulted)
                      {
                          RunOnUiThread(() =>
                          {
                              new AlertDialog.Builder(this)
                                  .SetTitle("Error")
                                  .SetMessage("No response")
                                  .SetPositiveButton("OK", (a, b) =>
                                  {
                                      StartPicker();
                                  })
                                  .SetOnCancelListener(this)
                              .Create()
                              .Show();
                          });
                          // Returns before x.Result is read, because reading Result on a faulted
                          // task throws.
                          return;
                      }
                      // One accessible match opens the detail screen with the equipment as JSON.
                      // Finish removes the scanner, so going back does not return here.
                      if (x.Result.Code == AssetCodeSearchResultCode.ONE_EQUIPMENT_FOUND_WITH_PERMISSION)
                      {
                          Intent intent = new Intent(this, typeof(EquipmentDetailActivity));

                          intent.PutExtra(EquipmentDetailActivity.INTENT_KEY_EQUIP_DETAIL, Newtonsoft.Json.JsonConvert.SerializeObject(x.Result.Equipment));
                          StartActivity(intent);
                          Finish();
                      }
                      else if (x.Result.Code == AssetCodeSearchResultCode.NO_EQUIPMENT_FOUND)
                      {
                          // No match opens the assign screen with the scanned code and, when
                          // present, the location filter. Its result comes back through
                          // OnActivityResult.
                          Intent intent = new Intent(this, typeof(AssignEquipmentActivity));
                          if (locationFilter != null)
                          {
                              intent.PutExtra(AssignEquipmentActivity.SEND_RESULT_KEY, JsonConvert.SerializeObject(locationFilter));
                          }
                          intent.PutExtra(AssetScanActivity.INTENT_KEY_ASSET_CODE, this.scannedCode);
                          StartActivityForResult(intent, AssignEquipmentActivity.SEND_RESULT_CODE);
                      }
                      else if (x.Result.Code == AssetCodeSearchResultCode.NO_PERMISSION_FOR_ANY_EQUIPMENT_TO_ACCESS)
                      {
                          // A code that matches only equipment outside the user's permissions
                          // shows a message; OK or cancel resumes scanning.
                          RunOnUiThread(() =>
                          new AlertDialog.Builder(this)
                              .SetMessage(AppGlobal.Resources.GetString("asset_code_no_scope_permission"))
                              .SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, b) =>
                              {
                                  StartPicker();
                                  System.Console.WriteLine("starting scanning");
                              })
                              .SetOnCancelListener(this)
                          .Create()
                          .Show());
                      }
                      else if (x.Result.Code == AssetCodeSearchResultCode.ERROR)
                      {
                          // An ERROR result code shows the support message and likewise resumes
                          // scanning on OK or cancel.
                          RunOnUiThread(() =>
                          new AlertDialog.Builder(this)
                              .SetTitle(AppGlobal.Resources.GetString("Error"))
                              .SetMessage(AppGlobal.Resources.GetString("Application_Error_Contact_Support"))
                              .SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, b) =>
                              {
                                  StartPicker();
                                  System.Console.WriteLine("starting scanning");
                              })
                              .SetOnCancelListener(this)
                          .Create()
                          .Show());
                      }
                  });
            }
        }

        /// <summary>
        /// Dialog click handler that resumes scanning.
        /// </summary>
        private void OnCancelNoEquipment(object sender, DialogClickEventArgs e)
        {
            StartPicker();
            System.Console.WriteLine("starting scanning");
        }

        /// <summary>
        /// Dialog click handler that opens the assign screen with the same extras as the
        /// no-equipment branch of validateAndGetEquipmentList.
        /// </summary>
        private void OnAddEquipmentClicked(object sender, DialogClickEventArgs e)
        {
            Intent intent = new Intent(this, typeof(AssignEquipmentActivity));
            intent.PutExtra(AssetScanActivity.INTENT_KEY_ASSET_CODE, this.scannedCode);
            if (locationFilter != null)
            {
                intent.PutExtra(AssignEquipmentActivity.SEND_RESULT_KEY, JsonConvert.SerializeObject(locationFilter));
            }

            StartActivityForResult(intent, AssignEquipmentActivity.SEND_RESULT_CODE);
        }

        /// <summary>
        /// Runs when any dialog registered with this listener is cancelled, and reopens the camera
        /// preview.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {
            StartPicker();
            System.Console.WriteLine("starting scanning");
        }

        private void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs networkStatusChangedEventArgs)
        {
            // On reconnect the camera restarts only with permission and while visible. On
            // disconnect it stops under the same condition, and showNetworkError makes its own
            // paused check.
            if (networkStatusChangedEventArgs.isConnect)
            {
                if (CheckSelfPermission(Manifest.Permission.Camera) == Permission.Granted && (!paused))
                {
                    StartPicker();
                }
            }
            else
            {
                if (CheckSelfPermission(Manifest.Permission.Camera) == Permission.Granted && (!paused))
                {
                    StopScanning();
                }
                showNetworkError();
            }
        }

        private void showNetworkError()
        {
            if (!paused)
            {
                RunOnUiThread(() =>
                {
                    if (alert != null)
                    {
                        alert.Dismiss();
                    }
                    // The dialog is not cancelable, so OK is the only way out. OK closes this
                    // screen and opens Home with ClearTop.
                    alert = new AlertDialog.Builder(this)
                        .SetTitle(AppGlobal.Resources.GetString("Error").ToUpper())
                        .SetMessage(AppGlobal.Resources.GetString("no_internet"))
                        .SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, b) =>
                        {
                            Finish();
                            Intent intent = new Intent(this, typeof(Home));
                            intent.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(intent);
                        })
                        .SetOnCancelListener(this)
                        .SetCancelable(false)
                    .Create();
                    alert.Show();
                });
            }
        }

        /// <summary>
        /// True between a StartCamera call and the matching StopCamera; StartPicker and
        /// StopScanning use it to avoid opening or closing the camera twice.
        /// </summary>
        private bool IsScanning = false;
        private ZxingResultHandler zxingResultHandler;

        /// <summary>
        /// block true shows the mask and its text, and false hides both. An empty message keeps
        /// whatever text was there before.
        /// </summary>
        private void maskScannerViewWithMessage(bool block, string message)
        {
            RelativeLayout relScannerMask = FindViewById<RelativeLayout>(Resource.Id.RelScannerMask);
            TextView messageText = FindViewById<TextView>(Resource.Id.MessageText);
            if (!string.IsNullOrEmpty(message))
            {
                messageText.Text = message;
            }
            if (block)
            {
                relScannerMask.Visibility = ViewStates.Visible;
                messageText.Visibility = ViewStates.Visible;
            }
            else
            {
                messageText.Visibility = ViewStates.Invisible;
                relScannerMask.Visibility = ViewStates.Invisible;
            }
        }

        private void StartPicker()
        {
            // The first call opens the camera. A later call, while it is still open, only re-arms
            // the preview with the result handler.
            if (!IsScanning)
            {
                scannerView.StartCamera();
                IsScanning = true;
                scannerView.ResumeCameraPreview(zxingResultHandler);

            }
            else
            {
                scannerView.ResumeCameraPreview(zxingResultHandler);
            }
        }

        private void StopScanning()
        {
            // Does nothing when the camera is not open, so the several lifecycle and network paths
            // that call it close it only once.
            if (IsScanning)
            {
                System.Console.WriteLine("stopping scanning");
                scannerView.StopCameraPreview();
                scannerView.StopCamera();
                IsScanning = false;
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only Ok results with request code 11 are read. A non-empty JSON extra under
            // SEND_RESULT_KEY replaces locationFilter, and an empty one keeps the current value.
            if (resultCode != Result.Ok)
            {
                return;
            }
            if (requestCode == 11)
            {
                var resultData = data.GetStringExtra(AssignEquipmentActivity.SEND_RESULT_KEY);
                if (!string.IsNullOrEmpty(resultData))
                {
                    locationFilter = JsonConvert.DeserializeObject<LocationFilter>(resultData);
                }
            }
        }

        /// <summary>
        /// Passes decodes from the scanner view to the activity. Each decode stops the camera
        /// before the lookup, so no second decode arrives while a lookup is running.
        /// </summary>
        private class ZxingResultHandler : IResultHandler
        {
            private AssetScanActivity activity;
            public ZxingResultHandler(AssetScanActivity activity)
            {
                this.activity = activity;
            }
            public void HandleResult(ZXing.Result rawResult)
            {
                activity.StopScanning();
                activity.validateAndGetEquipmentList(rawResult.Text);
            }
        }


    }

    /// <summary>
    /// Carried as JSON between this screen and the assign-equipment screen; it holds property,
    /// building, floor and suite ids.
    /// </summary>
    class LocationFilter
    {
        public enum FilterType
        {
            /// <summary>
            /// Numbered from 1: PROPERTY 1, BUILDING 2, FLOOR 3, SUITE 4.
            /// </summary>
            PROPERTY = 1, BUILDING, FLOOR, SUITE
        }
        public long propertyId { get; set; }
        public long buildingId { get; set; }
        public long floorId { get; set; }
        public long suiteId { get; set; }
    }
}
