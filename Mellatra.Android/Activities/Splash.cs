/*
 * Launcher activity that decides where the app goes on start. It first checks for Google Play
 * Services. On a fresh launch it compares the installed version code with the one kept in shared
 * preferences, then, unless a notification tap is handled, goes to an upgrade re-login, a token
 * login, Home or Login. When the app is already running it only handles a notification tap,
 * opening WorkOrderTr work orders in their detail screen and sending other types to Home. The
 * re-login signs the saved user in again, runs the initial data sync, then opens Home.
 * MellatraApplication.IsAppLaunching is shared state that selects between these two paths.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Views;
using Mellatra.Core.Infrastructure;
using Mellatra.Android.Services;
using Java.Lang;
using Java.Util;
using Android.Gms.Common;

namespace Mellatra.Android.Activities
{
    /// <summary>
    /// NoHistory keeps this activity off the back stack. The intent filter lets a VIEW link with
    /// this scheme and the access_token host open it, and LookForTokenInUrl reads the token from
    /// that link.
    /// </summary>
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true,
            Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]

    [IntentFilter(
          new[] { Intent.ActionView },
          DataScheme = "example-scheme",
          DataHost = "access_token",
          Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable })]

    public class Splash : Activity
    {
        // Preference file and key that hold the last seen version code.
        private const string SHARED_PREFERENCES_NAME = "AA_ANYWHERE";
        private const string SHARED_PREFERENCES_KEY = "APP_UPGRADE_KEY";

        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            // Without Play Services an alert offering installation is shown, and no navigation
            // happens.
            if (!IsPlayServicesAvailable())
            {
                return;
            }

            if (MellatraApplication.IsAppLaunching == true)
            {
                checkAndSetAppUpgradedStatus();
                AppSetup();
            }
            else
            {
                // When the app is already running, only a notification tap is handled; if
                // HandleNotificationTap returns false, the splash just closes.
                if (!FirebaseNotificationService.HandleNotificationTap(Intent, (woType, woId) =>
                {
                    if (woType == "WorkOrderTr")
                    {
                        StartPushNotificationIntentTR(woType, woId);
                    }
                    else
                    {
                        SendNotificationInfoToHome(woType, woId);
                    }

                }))
                {
                    Finish();
                }
            }
        }

        void AppSetup()
        {
            // Cleared before the tap check and set again only when no notification tap is handled.
            // After a handled tap, the next Splash instance therefore takes the running-app
            // branch.
            MellatraApplication.IsAppLaunching = false;

            if (!FirebaseNotificationService.HandleNotificationTap(Intent, (woType, woId) =>
            {
                if (woType == "WorkOrderTr")
                {
                    // Home is started before the detail screen, so going back from the detail
                    // leads to Home.
                    StartActivity(typeof(Home));
                    StartPushNotificationIntentTR(woType, woId);
                    Finish();
                }
                else
                {
                    SendNotificationInfoToHome(woType, woId);
                }
            }))
            {
                MellatraApplication.IsAppLaunching = true;

                var nextActivityType = AppGlobal.User == null ? typeof(Login) : typeof(Home);

                string retrievedToken = LookForTokenInUrl(Intent);

                // Checked in order: a signed-in user after an upgrade signs in again; with no
                // user, a token from the link opens Login with it; a signed-in user with a token
                // opens Home with the IDP flag set; otherwise Login or Home opens.
                if (AppGlobal.User != null && AppGlobal.IsAndroidAppUpgraded)
                {
                    Log.Info("Splash", "App is upgraded and Re-login initiated");
                    OnReLogin();
                } 
                else if (AppGlobal.User == null && !string.IsNullOrEmpty(retrievedToken))
                {
                    LaunchLoginWithAuthToken(retrievedToken);
                    Log.Debug("Splash", "IDP Token received");
                }
                else if (AppGlobal.User != null && !string.IsNullOrEmpty(retrievedToken))
                {
                    var intentToHome = new Intent(this, typeof(Home));
                    intentToHome.PutExtra(Home.KEY_INTENT_IDP_INITIATED_FLAG, true);
                    StartActivity(intentToHome);
                }
                else
                {
                    this.StartActivity(nextActivityType);
                }
            }
        }

        private void checkAndSetAppUpgradedStatus()
        {
            int currentVersionCode = 0;

            try
            {
                // get current app version code
                currentVersionCode = PackageManager.GetPackageInfo(PackageName, global::Android.Content.PM.PackageInfoFlags.Activities).VersionCode;

                // get saved version code from shared preferences
                int storedVersionCode = getStoredVersionCode();

                //app is launching first time - no stored version in preferences
                if (storedVersionCode == -1)
                {
                    // A missing stored code counts as an upgrade, so a first install with a saved
                    // user also goes through re-login.
                    storeVersionCode(currentVersionCode);
                    AppGlobal.IsAndroidAppUpgraded = true;
                }
                else
                {
                    // check version codes
                    if (storedVersionCode < currentVersionCode)
                    {
                        // app is upgraded --> store the currentversioncode in the preferences
                        storeVersionCode(currentVersionCode);
                        // Example: stored 41 and installed 42 stores 42 and marks the app
                        // upgraded; on the next launch 42 equals 42, so it is not upgraded.
                        AppGlobal.IsAndroidAppUpgraded = true;
                    }
                    else if (storedVersionCode == currentVersionCode)
                    {
                        // A stored code higher than the installed one matches neither branch and
                        // leaves IsAndroidAppUpgraded as it was.
                        AppGlobal.IsAndroidAppUpgraded = false;
                    }
                }
            }
            catch (global::Android.Content.PM.PackageManager.NameNotFoundException e)
            {
                // If the package lookup fails, the flag also keeps its earlier value.
                e.PrintStackTrace();
            }

            if (AppGlobal.IsAndroidAppUpgraded)
            {
                Log.Info("Splash", "App is upgraded");
            }
            else
            {
                Log.Info("Splash", "App is not upgraded");
            }
        }

        private int getStoredVersionCode()
        {
            var mode = FileCreationMode.Private;

            // open the file where the version is stored
            ISharedPreferences prefs;
            prefs = global::Android.App.Application.Context.GetSharedPreferences(SHARED_PREFERENCES_NAME, mode);

            // check if the file was created before
            if (prefs.Contains(SHARED_PREFERENCES_KEY) == true)
            {
                // -1 is returned when the key is missing and is also GetInt's default;
                // checkAndSetAppUpgradedStatus reads it as a first launch.
                return prefs.GetInt(SHARED_PREFERENCES_KEY, -1);
            }
            else
            {
                return -1;
            }
        }

        private void storeVersionCode(int versionCode)
        {
            var mode = FileCreationMode.Private;

            // open the file where the version is stored
            ISharedPreferences prefs;
            prefs = global::Android.App.Application.Context.GetSharedPreferences(SHARED_PREFERENCES_NAME, mode);

            // modify the version saved in the file
            var edit = prefs.Edit();
            edit.PutInt(SHARED_PREFERENCES_KEY, versionCode);
            // Apply updates the in-memory preferences at once and writes them to disk in the
            // background.
            edit.Apply();
        }

        private void OnReLogin()
        {
            UserState.Reset();
            GlobalHelper.HideKeyboard(this);

            // Checking for internet connection
            if (!AppGlobal.IsOnline())
            {
                // Offline, the re-login stops at this alert and the user stays on the splash
                // screen.
                showAbortAlert(AppGlobal.Resources.GetString("login_no_connection"));
                return;
            }

            // A stored access token selects single sign-on with the access and refresh tokens;
            // otherwise the stored user name and password are used.
            if (!string.IsNullOrEmpty(AppGlobal.User.AccessToken))
            {
                // The continuation may run off the UI thread, so IsLoginGood and syncAndInitConfig
                // post their UI work with RunOnUiThread.
                Data.Users.LoginSso(AppGlobal.User.AccessToken, AppGlobal.User.RefreshToken).ContinueWith(x =>
                {
                    if (x.IsFaulted)
                    {
                        StopLoading(AppGlobal.Resources.GetString("login_no_connection"));
                        return;
                    }
                    if (IsLoginGood(x.Result))
                    {
                        syncAndInitConfig();
                    }
                });
            }
            else
            {
                // Trying to log in without actually hanging this thread on .Result.
                // Will log the user in and come back to the continue function.
                Data.Users.Login(AppGlobal.User.UserName, AppGlobal.User.Password).ContinueWith(x =>
                {
                    // On a successfull login we check to see if the data is valid.
                    if (x.IsFaulted)
                    {
                        StopLoading(AppGlobal.Resources.GetString("login_no_connection"));
                        return;
                    }
                    if (IsLoginGood(x.Result))
                    {
                        syncAndInitConfig();
                    }
                });
            }
        }

        private void syncAndInitConfig()
        {
            // The callback reports progress for each object type. Example: 3 Building records
            // build the downloading text, then 3, then the plural building string from
            // PluralLocalization.
            Data.InitialDataSync((y) =>
            {

                RunOnUiThread(() =>
                {
                    StartLoading(($"{AppGlobal.Resources.GetString("login_downloading")} {y.Creates} {PluralLocalization(y.ObjectType.Name, y.Creates)}"));
                });
            }).ContinueWith(y =>
            {
                RunOnUiThread(() =>
                {
                    if (y.IsFaulted)
                    {
                        // This means that SqlLiteHelper class had an exception while trying to create a database table.
                        StopLoading(AppGlobal.Resources.GetString("login_database_corruption"));
                        return;
                    }
                    (Mvx.Resolve<IGeoDispatchService>() as GeoDispatchService).FetchConfig().ConfigureAwait(false);
                    StartActivity(typeof(Home));
                    Finish();
                });
            });
        }

        public void StopLoading(string s)
        {

        }

        public void StartLoading(string s)
        {

        }

        // Turns an object type name into its singular or plural label taken from the loginArray
        // string resources.
        private string PluralLocalization(string message, int count)
        {
            System.Collections.Generic.List<string> z = new System.Collections.Generic.List<string>();
            string n = "";

            // Reads loginArray0, loginArray1 and so on until one is empty or missing. A lookup
            // that returns its own key counts as missing.
            for (int i = 0; ; i++)
            {
                n = AppGlobal.Resources.GetString("loginArray" + i);

                if (n == "loginArray" + i)
                {
                    n = "";
                }

                if (n != "")
                {
                    z.Add(n);
                }

                if (string.IsNullOrEmpty(n))
                {
                    break;
                }
            }

            string[] strArray = z.ToArray();

            // Each type owns two neighbouring entries, singular at the even index and plural at
            // the odd one. Example: Building with count 5 gives strArray[3] and with count 1 gives
            // strArray[2]. Counts of 1 or less take the singular, and names not listed are
            // returned unchanged.
            switch (message)
            {
                case "Area":
                    message = count > 1 ? strArray[1] : strArray[0];
                    break;
                case "Building":
                    message = count > 1 ? strArray[3] : strArray[2];
                    break;
                case "Property":
                    message = count > 1 ? strArray[5] : strArray[4];
                    break;
                case "Tenant":
                    message = count > 1 ? strArray[7] : strArray[6];
                    break;
                case "Contact":
                    message = count > 1 ? strArray[9] : strArray[8];
                    break;
                case "Employee":
                    message = count > 1 ? strArray[11] : strArray[10];
                    break;
                case "FileAttachment":
                    message = count > 1 ? strArray[13] : strArray[12];
                    break;
                case "EquipmentAttachment":
                    message = count > 1 ? strArray[15] : strArray[14];
                    break;
                case "Vendor":
                    message = count > 1 ? strArray[17] : strArray[16];
                    break;
                case "RequestType":
                    message = count > 1 ? strArray[19] : strArray[18];
                    break;
                case "WorkOrderTr":
                    message = count > 1 ? strArray[21] : strArray[20];
                    break;
                case "WorkOrderPm":
                    message = count > 1 ? strArray[23] : strArray[22];
                    break;
                case "Message":
                    message = count > 1 ? strArray[25] : strArray[24];
                    break;
                case "PmTask":
                    message = count > 1 ? strArray[27] : strArray[26];
                    break;
                case "PmScheduledItem":
                    message = count > 1 ? strArray[29] : strArray[28];
                    break;
                case "GaugeReading":
                    message = count > 1 ? strArray[31] : strArray[30];
                    break;
                case "WoHistory":
                    message = count > 1 ? strArray[33] : strArray[32];
                    break;
            }
            return message;
        }

        /// <summary>
        /// This function determines weather or not a login attempt was successfull.
        /// </summary>
        /// <param name="result">The result of the login attempt.</param>
        /// <returns>True if the login was a success </returns>
        private bool IsLoginGood(MobileLoginResult result)
        {
            string errorMessage = null;
            // Any code not listed here leaves errorMessage null and counts as a good login.
            switch (result.Code)
            {
                case LoginResultCode.FAILED:
                    errorMessage = AppGlobal.Resources.GetString("login_failed");
                    break;
                case LoginResultCode.INACTIVE_ACCOUNT:
                    errorMessage = AppGlobal.Resources.GetString("login_inactive_account");
                    break;
                case LoginResultCode.MOBILE_ACCESS_DENIED:
                    errorMessage = AppGlobal.Resources.GetString("login_mobile_access_denied");
                    break;
                case LoginResultCode.PASSWORD_EXPIRED:
                    errorMessage = AppGlobal.Resources.GetString("login_password_expired");
                    break;
                case LoginResultCode.UPGRADE_REQUIRED:
                    errorMessage = AppGlobal.Resources.GetString("login_upgrade_required");
                    break;
            }

            bool isLoginGood = false;
            if (errorMessage == null)
            {
                isLoginGood = true;
            }
            else
            {
                // On failure, the message is shown as a toast and Login opens; this runs on the UI
                // thread because it can be called from a task continuation.
                RunOnUiThread(() =>
                {
                    global::Android.Widget.Toast.MakeText(this, errorMessage, global::Android.Widget.ToastLength.Long).Show();
                    StartActivity(typeof(Login));
                    Finish();
                });
            }

            return isLoginGood;
        }

        private void StartPushNotificationIntentTR(string woType, int woId)
        {
            // The work order id is also stored in GlobalHelper.WOId before its detail activity
            // opens.
            GlobalHelper.WOId = woId;
            Intent intent = null;

            intent = TR.WoDetailActivity.CreateWoDetailIntent<TR.WoDetailActivity>(this, woId);
            StartActivity(intent);
        }

        private void SendNotificationInfoToHome(string woType, int woId)
        {
            var home_intent = new Intent(this, typeof(Home));
            // Extras are added only for a non-empty type and a positive id; otherwise Home opens
            // with no work order.
            if (!string.IsNullOrEmpty(woType) && woId > 0)
            {
                home_intent.PutExtra("woId", woId);
                home_intent.PutExtra("woType", woType);
            }
            StartActivity(home_intent);
        }

        /// <summary>
        /// Useful if the client fails to load an essential requirement needed to launch the app.
        /// An example would be not having internet connection.
        /// </summary>
        private void showAbortAlert(string message, string title = null)
        {
            var alert = new AlertDialog.Builder(this);
            alert.SetMessage(message);
            // add the title if not null
            if (title != null) alert.SetTitle(title);
            // The button asks GoogleApiAvailability to make Google Play Services available on the
            // device.
            alert.SetNegativeButton("Install", (sender, e) => {
                // show Play Services installation
                GoogleApiAvailability.Instance.MakeGooglePlayServicesAvailable(this);
            });
            alert.Create().Show();
        }

        private string LookForTokenInUrl(Intent intent)
        {
            string action = intent.Action;
            string queryData = intent.DataString;

            // Only VIEW intents that carry data are parsed. Unregistered parameters are allowed so
            // that the access_token query value can be read.
            if (Intent.ActionView.Equals(action) && queryData != null)
            {
                global::Android.Net.UrlQuerySanitizer sanitizer = new global::Android.Net.UrlQuerySanitizer();
                sanitizer.AllowUnregisteredParamaters = true;
                sanitizer.ParseUrl(queryData);
                string token = sanitizer.GetValue("access_token");
                return token;
            }
            return null;
        }

        private void LaunchLoginWithAuthToken(string token)
        {
            Intent intent = new Intent(this, typeof(Login));
            // Login receives the token in the extra named by
            // Login.KEY_INTENT_DATA_FROM_IDP_TO_LOGIN.
            intent.PutExtra(Login.KEY_INTENT_DATA_FROM_IDP_TO_LOGIN, token);
            Log.Debug("Splash", "token received");
            StartActivity(intent);
        }

        /*
        * Check if the device has resent Google Play Services and if it's outdate or not
        */
        private bool IsPlayServicesAvailable()
        {
            // Any result other than Success, such as missing, disabled or out-of-date Play
            // Services, counts as unavailable.
            if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) != ConnectionResult.Success)
            { 
                showAbortAlert("Google Play Services Not Available");
                return false;
            }
            return true;
        }
    }
}
