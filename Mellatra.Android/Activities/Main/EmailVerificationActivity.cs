/*
 * OnCreate fills the label and the input from the signed-in user's primary address. OnResume and
 * OnPause attach and detach the button handlers, so they are wired only while the screen is in
 * front and never twice. Send validates the trimmed input, requires a connection and posts the
 * address through Data.SSOEmailVerification; on success it shows the address, stores the next
 * reminder time and finishes once the user confirms the message. Remind later and back store the
 * same reminder time and finish without sending anything.
 */
using System;
using System.Net.Mail;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.Main
{
    /// <summary>
    /// Asks a user signed in through company SSO to confirm or correct the primary e-mail address and
    /// sends the verification mail to it. "Remind me later" (or back) postpones the question for a day;
    /// Home opens this screen again once that time has passed while the server still requires verification.
    /// </summary>
    [Activity(Label = "EmailVerification", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden)]
    public class EmailVerificationActivity : ScreenBase
    {
        /// <summary>
        /// NextReminderTime adds this to the current time.
        /// </summary>
        private static readonly TimeSpan ReminderDelay = TimeSpan.FromDays(1);

        private TextView primaryEmailText;
        private EditText primaryEmailInput;
        private TextView errorText;
        private Button verifyButton;
        private Button remindLaterButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.email_verification);
            SetHeaderTitle(AppGlobal.Resources.GetString("Email").ToUpper());

            FindViewById<TextView>(Resource.Id.sso_verification_status).Text = AppGlobal.Resources.GetString("email_verification_message");

            // A null address becomes empty text, which fails IsEmailAddress until the user types
            // one.
            var primaryEmail = AppGlobal.User.PrimaryEmailAddress ?? string.Empty;
            primaryEmailText = FindViewById<TextView>(Resource.Id.txt_primary_email_address);
            primaryEmailText.Text = primaryEmail;
            primaryEmailInput = FindViewById<EditText>(Resource.Id.et_primary_email);
            primaryEmailInput.Text = primaryEmail;

            errorText = FindViewById<TextView>(Resource.Id.txt_error);
            errorText.Visibility = ViewStates.Gone;

            verifyButton = FindViewById<Button>(Resource.Id.btn_verify);
            verifyButton.Text = AppGlobal.Resources.GetString("Send");
            remindLaterButton = FindViewById<Button>(Resource.Id.btn_remind_later);
            remindLaterButton.Text = AppGlobal.Resources.GetString("email_verification_remind_later");
        }

        protected override void OnResume()
        {
            ScreenName = "Email Verification";
            base.OnResume();
            SetHeaderBackgroundColor(Resource.Color.header_background, null);

            verifyButton.Click += OnVerifyClick;
            remindLaterButton.Click += OnRemindLaterClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            verifyButton.Click -= OnVerifyClick;
            remindLaterButton.Click -= OnRemindLaterClick;
        }

        /// <summary>
        /// The base method is not called, so back never leaves without recording a reminder time.
        /// </summary>
        public override void OnBackPressed()
        {
            RemindLater();
        }

        private void OnRemindLaterClick(object sender, EventArgs e)
        {
            RemindLater();
        }

        private void OnVerifyClick(object sender, EventArgs e)
        {
            // A null Text counts as empty, and surrounding spaces are trimmed before validation
            // and before sending.
            var email = primaryEmailInput.Text == null ? string.Empty : primaryEmailInput.Text.Trim();

            if (!IsEmailAddress(email))
            {
                ShowError(AppGlobal.Resources.GetString("email_verification_invalid"));
                return;
            }

            // Validation runs first, so an invalid address reports that error even while offline.
            if (!AppGlobal.IsOnline())
            {
                ShowError(AppGlobal.Resources.GetString("online_to_perform_action"));
                return;
            }

            // A previous error is hidden only once both checks pass.
            errorText.Visibility = ViewStates.Gone;
            GlobalHelper.HideKeyboard(this);

            UiHelper.DataBindAsync(this, Data.SSOEmailVerification.UpdateSendVerification(new SSOEmailUpdateSendArgs { Email = email }), result =>
            {
                primaryEmailText.Text = email;
                // A successful send also postpones the next reminder by a day, exactly as
                // RemindLater does.
                SharedpreferenceHelper.StoreEmailVerificationReminder(NextReminderTime());
                UiHelper.Ok(this, AppGlobal.Resources.GetString("email_verification_sent"), Finish);
            });
        }

        private void RemindLater()
        {
            SharedpreferenceHelper.StoreEmailVerificationReminder(NextReminderTime());
            GlobalHelper.HideKeyboard(this);
            Finish();
        }

        private void ShowError(string message)
        {
            errorText.Text = message;
            errorText.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// The result is in Unix milliseconds: one day adds 86,400,000 to the current value.
        /// </summary>
        private static long NextReminderTime()
        {
            return DateTimeOffset.Now.Add(ReminderDelay).ToUnixTimeMilliseconds();
        }

        private static bool IsEmailAddress(string email)
        {
            MailAddress address;
            // Requiring Address to equal the whole input rejects text that parses with a display
            // name and angle brackets, because the parsed Address then holds only the bracketed
            // part.
            return !string.IsNullOrEmpty(email) && MailAddress.TryCreate(email, out address) && address.Address == email;
        }
    }
}
