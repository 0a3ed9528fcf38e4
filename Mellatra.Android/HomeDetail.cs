/*
 * Shows the customer support screen: the app name with version, a trademark line built with the
 * current date, an HTML support text with clickable links, and a button that emails logs. Views
 * are set up once in OnCreate; the button handler is attached in OnResume and removed in OnPause.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.OS;
using Mellatra.Core;
using Cirrious.CrossCore;
using Acr.DeviceInfo;
using Android.Content.PM;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Android
{
    /// <summary>
    /// Portrait only; SingleTop reuses the instance when it is already on top.
    /// </summary>
    [Activity(Label = "VELRALIA Peltatix Mobile", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class HomeDetail : ScreenBase
    {
        private Button contactSupportButton;
        private IDeviceInfo deviceInfo;
        public IDeviceInfo DeviceInfo
        {
            get
            {
                // Resolved from the container on first access and cached for later reads.
                this.deviceInfo = deviceInfo ?? Mvx.Resolve<IDeviceInfo>();
                return deviceInfo;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.HomeDetails_Layout);
            SetHeaderTitle(
                AppGlobal.Resources.GetString("customerSupportText").ToUpper()
            );
            this.SetHeaderBackgroundColor(Resource.Color.header_background, null);
            var refreshImageButton = FindViewById<ImageView>(Resource.Id.home_details_refresh_image_button);
            // The refresh button in this layout is not used here and is hidden.
            refreshImageButton.Visibility = ViewStates.Invisible;
            // Uses an HTML line break because the text is rendered with Html.FromHtml.
            System.String appDetailText = AppGlobal.Resources.GetString("PELTATIX_ANYWHERE") + "<br />v." + DeviceInfo.AppVersion;
            TextView appDetail = FindViewById<TextView>(Resource.Id.home_details_app_detail);
            appDetail.SetTextColor(this.Resources.GetColor(Resource.Color.hub_light_text_color));
            appDetail.TextFormatted = Html.FromHtml(appDetailText);

            // The current date is passed as a format argument to the trademark string.
            var mellatraCopyText = AppGlobal.Resources.GetString("TRADEMARK", DateTime.Now);
            TextView mellatraCopy = FindViewById<TextView>(Resource.Id.home_details_mellatra_copy);
            mellatraCopy.SetTextColor(this.Resources.GetColor(Resource.Color.hub_light_text_color));
            mellatraCopy.TextFormatted = Html.FromHtml(mellatraCopyText);

            contactSupportButton = FindViewById<Button>(Resource.Id.contact_support_button);
            contactSupportButton.Text = AppGlobal.Resources.GetString("emailCustomerSupport");
            var webView = FindViewById<TextView>(Resource.Id.home_customer_support);
            // Parsed in legacy mode; LinkMovementMethod makes the links in the text tappable.
            webView.TextFormatted = Html.FromHtml(AppGlobal.Resources.GetString("customer_support_page"), FromHtmlOptions.ModeLegacy);
            webView.MovementMethod = global::Android.Text.Method.LinkMovementMethod.Instance;
            var customer_support_title = FindViewById<TextView>(Resource.Id.home_customer_support_title);
            customer_support_title.Text = AppGlobal.Resources.GetString("customer_support_header");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Attached on resume and removed on pause, so a single handler is active at a time.
            contactSupportButton.Click += contactSupport;
        }

        protected override void OnPause()
        {
            base.OnPause();
            contactSupportButton.Click -= contactSupport;
        }

        private void contactSupport(object sender, EventArgs e)
        {
            // Each tap creates a new EmailSupport and sends the logs.
            new EmailSupport().SendEmailLogs();
        }
    }
}
