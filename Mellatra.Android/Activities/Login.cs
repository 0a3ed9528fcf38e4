using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using Mellatra.Android.Helper;
using Mellatra.Android.interfaces;

namespace Mellatra.Android.Activities
{
    [Activity(Label = "Login", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class Login : Activity, IMellatraWebViewClientListener
    {
        /// <summary>
        /// When this extra holds a token, OnCreate signs in with it at once, with an empty refresh
        /// token.
        /// </summary>
        public const string KEY_INTENT_DATA_FROM_IDP_TO_LOGIN = "idp_access_token_to_login";
        private const string KEY_SIGN_OUT_REASON = "Reason";

        // Object types of the initial sync, in the order of their singular/plural pairs loginArray0..33.
        private static readonly string[] SyncObjectTypes =
        {
            "Area", "Building", "Property", "Tenant", "Contact", "Employee", "FileAttachment", "EquipmentAttachment", "Vendor",
            "RequestType", "WorkOrderTr", "WorkOrderPm", "Message", "PmTask", "PmScheduledItem", "GaugeReading", "WoHistory"
        };

        private ImageView logoImage;
        private LinearLayout loginContentLayout;
        private EditText userNameText;
        private EditText passwordText;
        private Button loginButton;
        private TextView errorText;
        private Button ssoButton;
        private LinearLayout ssoContentLayout;
        private EditText ssoEmailText;
        private Button ssoLoginButton;
        private TextView ssoErrorText;
        private WebView ssoWebView;
        private ProgressDialog progressDialog;
        private SingleSignOnData ssoData;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Login);

            logoImage = FindViewById<ImageView>(Resource.Id.login_image);
            loginContentLayout = FindViewById<LinearLayout>(Resource.Id.login_content_layout);
            userNameText = FindViewById<EditText>(Resource.Id.login_username_et);
            passwordText = FindViewById<EditText>(Resource.Id.login_password_et);
            loginButton = FindViewById<Button>(Resource.Id.login_btn);
            errorText = FindViewById<TextView>(Resource.Id.login_error_tv);
            ssoButton = FindViewById<Button>(Resource.Id.login_okta_btn);
            ssoContentLayout = FindViewById<LinearLayout>(Resource.Id.login_okta_sso_content_layout);
            ssoEmailText = FindViewById<EditText>(Resource.Id.sso_email_et);
            ssoLoginButton = FindViewById<Button>(Resource.Id.sso_login);
            ssoErrorText = FindViewById<TextView>(Resource.Id.login_okta_error_tv);
            ssoWebView = FindViewById<WebView>(Resource.Id.sso_webview);
            ssoWebView.SetWebViewClient(new MellatraWebViewClient(this));

            // the last user name signed in on this device
            if (GlobalHelper.prefEdit == null)
            {
                // Created only once and kept in GlobalHelper. It must exist before the user name
                // below is read from it.
                GlobalHelper.prefEdit = GetSharedPreferences(Constants.SHARED_PREF_KEY, FileCreationMode.Private);
            }
            userNameText.Text = GlobalHelper.GetSharedPreference(GlobalHelper.userNameKey);

            // A missing extra reads as 0. Any reason other than the two mapped ones shows no
            // message.
            errorText.Text = SignOutMessage((SignOutReason)Intent.GetIntExtra(KEY_SIGN_OUT_REASON, 0));
            ssoButton.Visibility = SharedpreferenceHelper.GetSSOFeatureFlag() ? ViewStates.Visible : ViewStates.Gone;

            string idpToken = Intent.GetStringExtra(KEY_INTENT_DATA_FROM_IDP_TO_LOGIN);
            if (!string.IsNullOrEmpty(idpToken))
            {
                LoginWithSsoToken(idpToken, string.Empty);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Handlers are attached here and removed in OnPause. This keeps a paused activity from
            // reacting, and keeps the AppGlobal event from holding a reference to it.
            logoImage.Click += OnLogoClick;
            loginButton.Click += OnLoginClick;
            ssoButton.Click += OnSsoClick;
            ssoLoginButton.Click += OnSsoLoginClick;
            AppGlobal.BaseUrlChanged += OnBaseUrlChanged;
            FetchSsoFeatureFlag();
        }

        protected override void OnPause()
        {
            base.OnPause();
            logoImage.Click -= OnLogoClick;
            loginButton.Click -= OnLoginClick;
            ssoButton.Click -= OnSsoClick;
            ssoLoginButton.Click -= OnSsoLoginClick;
            AppGlobal.BaseUrlChanged -= OnBaseUrlChanged;
        }

        public override void OnBackPressed()
        {
            // Back steps out one level: from the web view to the SSO e-mail form, and from that
            // form to the password form. Only from the password form does it leave the activity.
            if (ssoWebView.Visibility == ViewStates.Visible || ssoContentLayout.Visibility == ViewStates.Visible)
            {
                ShowSsoForm(ssoWebView.Visibility == ViewStates.Visible);
                return;
            }
            base.OnBackPressed();
        }

        private void OnLogoClick(object sender, EventArgs e)
        {
            AppGlobal.ChangeBaseUrlDialog();
        }

        private void OnBaseUrlChanged(object sender, EventArgs e)
        {
            // the SSO flag belongs to the server the user has just chosen
            FetchSsoFeatureFlag();
        }

        private void OnLoginClick(object sender, EventArgs e)
        {
            GlobalHelper.HideKeyboard(this);
            errorText.Text = string.Empty;

            // The user name is trimmed but the password is not, so spaces in the password are kept
            // as typed.
            string userName = userNameText.Text?.Trim();
            string password = passwordText.Text;
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                errorText.Text = AppGlobal.Resources.GetString("login_failed");
                return;
            }
            if (!AppGlobal.IsOnline())
            {
                errorText.Text = AppGlobal.Resources.GetString("login_no_connection");
                return;
            }

            StartLogin();
            Data.Users.Login(userName, password).ContinueWith(x => RunOnUiThread(() =>
            {
                if (OnLoginResult(x, errorText))
                {
                    // The user name is remembered only once the server accepted it and the sync
                    // has started.
                    GlobalHelper.SetSharedPreference(GlobalHelper.userNameKey, userName);
                }
            }));
        }

        private void OnSsoClick(object sender, EventArgs e)
        {
            ShowSsoForm(true);
        }

        private void OnSsoLoginClick(object sender, EventArgs e)
        {
            GlobalHelper.HideKeyboard(this);
            ssoErrorText.Text = string.Empty;

            string email = ssoEmailText.Text?.Trim();
            if (string.IsNullOrEmpty(email))
            {
                ssoErrorText.Text = AppGlobal.Resources.GetString("login_failed");
                return;
            }
            if (!AppGlobal.IsOnline())
            {
                ssoErrorText.Text = AppGlobal.Resources.GetString("login_no_connection");
                return;
            }

            StartLogin();
            Data.Users.SingleSignOnWithEmail(email).ContinueWith(x => RunOnUiThread(() =>
            {
                if (x.IsFaulted || x.Result == null)
                {
                    StopLogin(ssoErrorText, AppGlobal.Resources.GetString("login_no_connection"));
                    return;
                }

                ssoData = x.Result;
                // EndLogin rather than StopLogin, because there is no error to show before the
                // identity provider page opens.
                EndLogin();
                ssoContentLayout.Visibility = ViewStates.Gone;
                ssoWebView.Visibility = ViewStates.Visible;
                ssoWebView.LoadUrl(AuthorizeUrl(ssoData, email));
            }));
        }

        #region IMellatraWebViewClientListener

        public void OnUrlLoading(string url)
        {
            // Only a navigation to the redirect URI, matched as a case-insensitive prefix, ends
            // the SSO flow. All other pages load as usual.
            if (ssoData == null || string.IsNullOrEmpty(ssoData.redirect_uri) || !url.StartsWith(ssoData.redirect_uri, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var sanitizer = new global::Android.Net.UrlQuerySanitizer();
            // Without this the sanitizer drops parameters it was not told about, and "code" would
            // come back empty.
            sanitizer.AllowUnregisteredParamaters = true;
            sanitizer.ParseUrl(url);
            string code = sanitizer.GetValue("code");

            RunOnUiThread(() =>
            {
                ssoWebView.Visibility = ViewStates.Gone;
                // No code in the redirect means the provider did not grant a sign-in, so the
                // e-mail form comes back with an error.
                if (string.IsNullOrEmpty(code))
                {
                    ShowSsoForm(true);
                    ssoErrorText.Text = AppGlobal.Resources.GetString("login_failed");
                    return;
                }
                // The code travels with the same ssoData whose CodeVerifier built the challenge.
                ssoData.Code = code;
                StartLogin();
                ExchangeSsoCode(ssoData);
            });
        }

        public void OnOktaSetupFound(string url)
        {
            StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(url)));
        }

        public void OnUrlIntercepting(string url)
        {
        }

        #endregion

        private void ExchangeSsoCode(SingleSignOnData data)
        {
            Data.Users.AuthenticationToken(data).ContinueWith(x => RunOnUiThread(() =>
            {
                if (x.IsFaulted || x.Result == null || string.IsNullOrEmpty(x.Result.AccessToken))
                {
                    ShowSsoForm(true);
                    StopLogin(ssoErrorText, AppGlobal.Resources.GetString("login_failed"));
                    return;
                }
                LoginWithSsoToken(x.Result.AccessToken, x.Result.RefreshToken);
            }));
        }

        private void LoginWithSsoToken(string accessToken, string refreshToken)
        {
            // Read before the call so that the failure shows under the form the user started from.
            bool fromSsoForm = loginContentLayout.Visibility != ViewStates.Visible;
            StartLogin();
            Data.Users.LoginSso(accessToken, refreshToken).ContinueWith(x => RunOnUiThread(() =>
            {
                // After a failed SSO sign-in the SSO form is shown again, since the web view or
                // the intent path left it hidden.
                if (!OnLoginResult(x, fromSsoForm ? ssoErrorText : errorText) && fromSsoForm)
                {
                    ShowSsoForm(true);
                }
            }));
        }

        /// <summary>Checks a sign-in answer as Splash does; a good one goes on to the initial sync and Home.</summary>
        private bool OnLoginResult(Task<MobileLoginResult> login, TextView messageView)
        {
            if (login.IsFaulted || login.Result == null)
            {
                StopLogin(messageView, AppGlobal.Resources.GetString("login_no_connection"));
                return false;
            }

            string errorMessage = LoginErrorMessage(login.Result);
            if (errorMessage != null)
            {
                StopLogin(messageView, errorMessage);
                return false;
            }

            SyncAndOpenHome(messageView);
            return true;
        }

        private string LoginErrorMessage(MobileLoginResult result)
        {
            switch (result.Code)
            {
                case LoginResultCode.FAILED:
                    return AppGlobal.Resources.GetString("login_failed");
                case LoginResultCode.INACTIVE_ACCOUNT:
                    return AppGlobal.Resources.GetString("login_inactive_account");
                case LoginResultCode.MOBILE_ACCESS_DENIED:
                    return AppGlobal.Resources.GetString("login_mobile_access_denied");
                case LoginResultCode.PASSWORD_EXPIRED:
                    return AppGlobal.Resources.GetString("login_password_expired");
                case LoginResultCode.UPGRADE_REQUIRED:
                    return AppGlobal.Resources.GetString("login_upgrade_required");
                case LoginResultCode.Success:
                    return null;
                default:
                    // no user was signed in for any other code
                    return AppGlobal.Resources.GetString("login_failed");
            }
        }

        private void SyncAndOpenHome(TextView messageView)
        {
            ShowProgress(AppGlobal.Resources.GetString("login_downloading"));
            Data.InitialDataSync((y) =>
            {
                RunOnUiThread(() =>
                {
                    ShowProgress($"{AppGlobal.Resources.GetString("login_downloading")} {y.Creates} {PluralLocalization(y.ObjectType?.Name, y.Creates)}");
                });
            }).ContinueWith(y =>
            {
                RunOnUiThread(() =>
                {
                    // A failed sync keeps the user on Login with the buttons enabled again.
                    if (y.IsFaulted)
                    {
                        StopLogin(messageView, AppGlobal.Resources.GetString("login_database_corruption"));
                        return;
                    }
                    StopProgress();
                    // Finish so that Back from Home does not return to Login.
                    StartActivity(typeof(Home));
                    Finish();
                });
            });
        }

        private void FetchSsoFeatureFlag()
        {
            // The flag belongs to the server the user chose; none is asked before a server address is set.
            if (!AppGlobal.IsOnline() || AppGlobal.SettingsProvider.GetValue("BaseUrl") == null)
            {
                return;
            }
            Data.Users.FetchSSOFeatureFlag().ContinueWith(x =>
            {
                // On failure the stored flag and the button stay as they were.
                if (x.IsFaulted)
                {
                    return;
                }
                // Any non-null answer counts as enabled.
                bool enabled = x.Result != null;
                SharedpreferenceHelper.StoreSSOFeatureFlag(enabled);
                RunOnUiThread(() =>
                {
                    // The button is not touched while the SSO form or the web view is showing.
                    if (ssoContentLayout.Visibility != ViewStates.Visible && ssoWebView.Visibility != ViewStates.Visible)
                    {
                        ssoButton.Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;
                    }
                });
            });
        }

        private void ShowSsoForm(bool show)
        {
            loginContentLayout.Visibility = show ? ViewStates.Gone : ViewStates.Visible;
            ssoContentLayout.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
            // Both ways, the web view is hidden, so the back handling lands on a form.
            ssoWebView.Visibility = ViewStates.Gone;
        }

        private void StartLogin()
        {
            // Both buttons are disabled so a second sign-in cannot start while one is running.
            loginButton.Enabled = false;
            ssoLoginButton.Enabled = false;
            ShowProgress(AppGlobal.Resources.GetString("Loading"));
        }

        private void StopLogin(TextView messageView, string message)
        {
            EndLogin();
            messageView.Text = message;
        }

        private void EndLogin()
        {
            StopProgress();
            loginButton.Enabled = true;
            ssoLoginButton.Enabled = true;
        }

        private void ShowProgress(string message)
        {
            // One non-cancelable dialog is reused, so repeated calls only change its message.
            if (progressDialog == null)
            {
                progressDialog = new ProgressDialog(this, Resource.Style.StyledProgressDialog);
                progressDialog.SetCancelable(false);
                progressDialog.SetIndeterminateDrawable(Resources.GetDrawable(Resource.Drawable.loading_spinner));
                progressDialog.Indeterminate = true;
            }
            progressDialog.SetMessage(message ?? string.Empty);
            if (!progressDialog.IsShowing)
            {
                progressDialog.Show();
            }
        }

        private void StopProgress()
        {
            if (progressDialog != null && progressDialog.IsShowing)
            {
                progressDialog.Dismiss();
            }
        }

        private static string SignOutMessage(SignOutReason reason)
        {
            switch (reason)
            {
                case SignOutReason.UpgradeRequired:
                    return AppGlobal.Resources.GetString("login_upgrade_required");
                case SignOutReason.ServerInactivated:
                    return AppGlobal.Resources.GetString("login_inactive_account");
                default:
                    return string.Empty;
            }
        }

        private static string PluralLocalization(string objectType, int count)
        {
            int index = Array.IndexOf(SyncObjectTypes, objectType);
            if (index < 0)
            {
                return objectType;
            }
            // Two keys per type, singular then plural. For "Building" (index 1), a count of 0 or 1
            // gives loginArray2, and a count of 2 or more gives loginArray3.
            string key = "loginArray" + (index * 2 + (count > 1 ? 1 : 0));
            // Falls back to the raw type name when no resource text comes back.
            return AppGlobal.Resources.GetString(key) ?? objectType;
        }

        /// <summary>The identity provider's sign-in page for the data the server gave for this e-mail.</summary>
        private static string AuthorizeUrl(SingleSignOnData data, string email)
        {
            string challenge;
            using (var sha = SHA256.Create())
            {
                // The challenge is the SHA-256 of the verifier in base64url form without '='
                // padding, which is what code_challenge_method=S256 expects.
                challenge = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(data.CodeVerifier ?? string.Empty)))
                    .TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }

            // Every value is escaped except the challenge, whose base64url characters need no
            // escaping.
            return Constants.Authentication_BASE_URL + "/connect/authorize"
                + "?response_type=code"
                + "&client_id=" + Uri.EscapeDataString(data.client_id ?? string.Empty)
                + "&redirect_uri=" + Uri.EscapeDataString(data.redirect_uri ?? string.Empty)
                + "&scope=" + Uri.EscapeDataString(data.scope ?? string.Empty)
                + "&login_hint=" + Uri.EscapeDataString(email)
                + "&code_challenge=" + challenge
                + "&code_challenge_method=S256";
        }
    }
}
