/*
 * Provides the Android implementations of the system service provider: a device description built
 * at construction, logcat logging, a connectivity check, sign-out handling and status-bar
 * notifications for work orders. SendNotification derives one integer identifier per work order.
 * It uses that identifier both as the notification ID and as the PendingIntent request code.
 * GetIntentForEntity packs the same identifier, with a "Tr" or "Pm" type, into a Splash intent.
 * The geo dispatch service is resolved from the Mvx container on first access and cached in
 * geoService.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;

using Mellatra.Android.Activities;
using Mellatra.Android.Services;
using Mellatra.Core;
using Mellatra.Core.Infrastructure;
using Mellatra.Employees.Api.Models;

using Cirrious.CrossCore;
using System;

namespace Mellatra.Android
{
    public class AndroidSystemServiceProvider : AbstractSystemServiceProvider
    {
        #region ISystemServiceProvider

        public override IGeoDispatchService GeoDispatchService
        {
            get
            {
                // Resolved lazily and then cached. If the container returns something that is not
                // a GeoDispatchService, the cast gives null and the lookup runs again on the next
                // get.
                if (geoService == null)
                {
                    geoService = Mvx.Resolve<IGeoDispatchService>() as GeoDispatchService;
                }
                return geoService;
            }
        }

        public AndroidSystemServiceProvider()
        {
            var displayMetrics = global::Android.Content.Res.Resources.System.DisplayMetrics;
            
            // Pixels divided by density give the size in density-independent units, truncated by
            // the int cast. For example, 1080 px at density 3.0 gives 360.
            int width = (int)(displayMetrics.WidthPixels / displayMetrics.Density);
            int height = (int)(displayMetrics.HeightPixels / displayMetrics.Density);

            DeviceInfo = string.Format(
                            "{0} {1} - Resolution: {2}x{3} - SDK: {4} - Release: {5}",
                            Build.Manufacturer,
                            Build.Model,
                            width,
                            height,
                            Build.VERSION.SdkInt,
                            Build.VERSION.Release);
        }

        public override void OnSignOut(SignOutReason reason)
        {
            var context = Application.Context;
            
            var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            // Removes every notification the app has posted before the login screen opens.
            notificationManager.CancelAll();
            
            var launchLogin = new Intent(context, typeof(Login));
            // The sign-out reason travels as an int extra under "Reason". NewTask is required when
            // starting an activity from the application context rather than from an Activity.
            // ClearTop removes any activities above an existing Login instance.
            launchLogin.PutExtra("Reason", (int)reason); launchLogin.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            
            context.StartActivity(launchLogin);
        }

        public override void Log(LogLevel level, string message, System.Exception ex = null)
        {
            // Error is the default, so any level other than Debug, Information or Warning is
            // logged at error priority.
            var priority = LogPriority.Error;

            if (ex != null)
            {
                // The exception's ToString text, including its stack trace, is appended on a new
                // line after the message.
                message += "\n" + ex;
            }

            switch (level)
            {
                case LogLevel.Debug:
                    priority = LogPriority.Debug;
                    break;

                case LogLevel.Information:
                    priority = LogPriority.Info;
                    break;

                case LogLevel.Warning:
                    priority = LogPriority.Warn;
                    break;
            }

            global::Android.Util.Log.WriteLine(priority, string.Empty, message);
        }

        public override bool IsNetworkOnline()
        {
            var connectivity = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            // Reports online only when there is an active network and it says it is connected. No
            // active network means offline.
            return connectivity.ActiveNetworkInfo != null && connectivity.ActiveNetworkInfo.IsConnected;
        }

        protected override void SendNotification(string title, string description, object entity)
        {
            var intent = GetIntentForEntity(entity);

            var context = Application.Context;

            var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            // AutoCancel removes the notification from the status bar once it is tapped.
            var notification = new Notification(17301647, title)
            {
                Flags = NotificationFlags.AutoCancel,
                Defaults = NotificationDefaults.Sound,
                Icon = Resource.Drawable.MELLATRA
            };

            var identifier = GetNotificationIdentifier(entity);
            // Using the work-order ID as the request code gives each work order its own
            // PendingIntent, so notifications for different orders keep their own extras. OneShot
            // lets the intent fire only once.
            var pendingIntent = PendingIntent.GetActivity(context, identifier, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
            notification.SetLatestEventInfo(context, title, description, pendingIntent);

            // Posting with an identifier that is already shown replaces that notification, so all
            // entities that map to 0 share one slot.
            notificationManager.Notify(identifier, notification);
        }

        private static int GetNotificationIdentifier(object entity)
        {
            var tr = entity as WorkOrderTr;
            if (tr != null)
            {
                return tr.ID;
            }

            var pm = entity as WorkOrderPm;
            if (pm != null)
            {
                return pm.ID;
            }

            // Any other entity, including null, maps to 0.
            return 0;
        }

        #endregion ISystemServiceProvider

        #region Private Stuffs

        private static Intent GetIntentForEntity(object entity)
        {
            var identifier = GetNotificationIdentifier(entity);
            var intent = new Intent(Application.Context, typeof(Splash));

            // the keys and values of a work-order push, which Splash reads (FirebaseNotificationService.HandleNotificationTap)
            string workOrderType = entity is WorkOrderTr ? "Tr" : "Pm";

            // Anything that is not a WorkOrderTr, including null, is labelled "Pm". The identifier
            // is sent as a string.
            return
                intent.PutExtra("type", workOrderType)
                      .PutExtra("id", identifier.ToString());
        }

        #endregion Private Stuffs

        internal const string WO_TR_TYPE = "WorkOrderTr";
        internal const string WO_PM_TYPE = "WorkOrderPm";

        private IGeoDispatchService geoService;
    }
}
