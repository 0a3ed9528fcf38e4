/*
 * Builds a mailto: send-to intent with the recipient, copy, subject and body, and starts it. A
 * null subject or body is sent as an empty string.
 */
using Android.App;
using Android.Content;
using Cirrious.MvvmCross.Plugins.Email;

namespace Mellatra.Android.Override
{
    /// <summary>
    /// Composes an e-mail in a mail app: a mailto: intent, so that only mail apps offer to handle it.
    /// </summary>
    public class PeltatixComposeEmailTask : IMvxComposeEmailTask
    {
        public void ComposeEmail(string to, string cc, string subject, string body, bool isHtml)
        {
            // A null recipient gives a bare mailto: address.
            var intent = new Intent(Intent.ActionSendto, global::Android.Net.Uri.Parse("mailto:" + (to ?? string.Empty)));
            if (!string.IsNullOrEmpty(to))
                intent.PutExtra(Intent.ExtraEmail, new[] { to });
            if (!string.IsNullOrEmpty(cc))
                intent.PutExtra(Intent.ExtraCc, new[] { cc });
            intent.PutExtra(Intent.ExtraSubject, subject ?? string.Empty);
            intent.PutExtra(Intent.ExtraText, body ?? string.Empty);

            // The intent starts from the current activity when there is one; otherwise it starts
            // from the application context, which needs NewTask because it is not an activity.
            var activity = UiHelper.CurrentActivity;
            if (activity != null)
            {
                activity.StartActivity(intent);
                return;
            }
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
