/*
 * Runs an Android service whose start mode depends on whether geo dispatch is enabled. OnCreate
 * stores the instance statically, then, if IGeoDispatchService reports Enabled, promotes itself to
 * a foreground service with an ongoing notification and starts the geo service; otherwise it stays
 * a plain background service. When the user removes the app's task, it cancels shift
 * notifications, sets the employee's status to Off, leaves the foreground state, stops itself and
 * kills the process. The static StartService and StopService build the Intent for callers.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using AndroidX.Core.App;
using Mellatra.Android.Services;
using Mellatra.Core;
using Mellatra.Core.Infrastructure;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;
using Cirrious.CrossCore;
using Cirrious.CrossCore.ExtensionMethods;
using Serilog;
using AndroidNotificationCompat = AndroidX.Core.App.NotificationCompat;

namespace Mellatra.Android
{
    [Service]
    public class MellatraService : Service
    {
        public static MellatraService instance;

        public static void StartService(Context context)
        {
            Log.Information("MellatraService: Start service called");
            context.StartService(new Intent(context, typeof(MellatraService)));
        }

        public override void OnTaskRemoved(Intent rootIntent)
        {
            Log.Information("MellatraService: OnTaskRemoved called");
            // UpdateStatus runs on a thread-pool task that is not awaited, so the log lines and
            // base.OnTaskRemoved below proceed without waiting for it.
            Task.Run(async () =>
            {
                await UpdateStatus();
            });
            Log.Information("MellatraService: OnTaskRemoved->UpdateStatus called");
            base.OnTaskRemoved(rootIntent);
            Log.Information("MellatraService: OnTaskRemoved->OnTaskRemoved called");
        }

        public static void StopService(Context context)
        {
            Log.Information("MellatraService: StopService called");
            context.StopService(new Intent(context, typeof(MellatraService)));
            instance = null; // stopped: a Start that follows (Restart) starts it again
        }

        public override void OnCreate()
        {
            base.OnCreate();
            instance = this;
            var geoService = Mvx.Resolve<IGeoDispatchService>();
            if (geoService.Enabled)
            {
                Log.Information("MellatraService: Starting foreground service");
                var random = new Random();
                // Random.Next(1, 10000) yields 1 to 9999 since the upper bound is exclusive,
                // keeping the id non-zero as StartForeground requires.
                StartForeground(random.Next(1, 10000), CreateOngoingNotification());
                geoService.Start();
            }
            else
            {
                Log.Information("MellatraService: Starting background service");
            }
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Log.Information("MellatraService: OnStartCommand called");
            // NotSticky: if the system kills the process, the service isn't recreated until
            // StartService is called again.
            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            Log.Information("MellatraService: OnBind called");
            // Returning null means no client can bind to this service.
            return null;
        }

        public override bool OnUnbind(Intent intent)
        {
            StopSelf();
            return base.OnUnbind(intent);
        }

        private Notification CreateOngoingNotification()
        {
            Log.Information("MellatraService: CreateOngoingNotification called");

            // Tapping the notification opens Home; Android 12 targets must state a PendingIntent's
            // mutability.
            var contentIntent = PendingIntent.GetActivity(this, 0, new Intent(this, typeof(Home)), PendingIntentFlags.Immutable);

            const string NotificationChannelId = "MellatraService";
            // Channels exist from API 26; re-creating one with the same id doesn't duplicate it,
            // and older versions ignore the id passed to the builder.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var notificationChannel = new NotificationChannel(NotificationChannelId, "Field Staff Mobile", NotificationImportance.Default)
                {
                    LockscreenVisibility = NotificationVisibility.Public
                };
                var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }

            var notification = new AndroidNotificationCompat.Builder(this, NotificationChannelId)
            .SetContentTitle(AppGlobal.Resources.GetString("ongoing_notification_title"))
            .SetContentText(AppGlobal.Resources.GetString("ongoing_notification_body_text"))
            .SetSmallIcon(Resource.Drawable.icon_notification_small)
            .SetContentIntent(contentIntent)
            .SetShowWhen(false)
            .SetStyle(new AndroidNotificationCompat.BigTextStyle()
            .BigText(AppGlobal.Resources.GetString("ongoing_notification_body_text")))
            .Build();

            return notification;
        }

        private async Task UpdateStatus()
        {
            Log.Information("MellatraService: UpdateStatus called");
            var geoService = Mvx.Resolve<IGeoDispatchService>() as GeoDispatchService;
            // Order matters: notifications are cancelled and the Off status awaited before the
            // foreground notification is removed (true), the service stops and the process ends.
            geoService.CancelAllShiftNotifications();
            await geoService.UpdateStatus(EmployeeStatus.Off);
            StopForeground(true);
            StopSelf();

            // Ends the whole app process, not just this service.
            global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
        }
    }
}
