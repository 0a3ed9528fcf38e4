/*
 * Broadcast receiver that posts a prebuilt Notification carried in the received intent. It reads
 * the notification and an optional id from the intent extras and makes sure the notification
 * channel exists on Android 8.0 and later. It then hands the notification to the system
 * NotificationManager, and any failure is logged rather than thrown.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Serilog;

namespace Mellatra.Android.BroadcastReceivers;

[BroadcastReceiver]
public class NotificationPublisher : BroadcastReceiver
{
    /// <summary>
    /// These are the intent extra keys that senders must use, and the third is the channel id the
    /// notification is posted to.
    /// </summary>
    public static string NOTIFICATION_ID = "notification-id";
    public static string NOTIFICATION = "notification";
    public static string NOTIFICATION_CHANNEL_ID = "MellatraService";

    public override void OnReceive(Context context, Intent intent)
    {
        Log.Debug("Request local notification");
        try
        {
            var notificationManager =
                (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            var notification = intent.GetParcelableExtra(NOTIFICATION) as Notification;

            var random = new Random();
            // Without an id extra, a random id from 1 to 9999 is used, because Next excludes its
            // upper bound; posting again with the same id replaces the notification already shown.
            var notificationId = intent.GetIntExtra(NOTIFICATION_ID, random.Next(1, 10000));
            // Notification channels exist only from API 26; creating a channel whose id already
            // exists does not add a second one.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var notificationChannel = new NotificationChannel(
                    NOTIFICATION_CHANNEL_ID,
                    "Facility Works Mobile",
                    NotificationImportance.High);
                notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
                notificationManager.CreateNotificationChannel(notificationChannel);
            }

            notificationManager.Notify(notificationId, notification);
        }
        catch (Exception exp)
        {
            Log.Error($"Error notifing shift start/end due to {exp.Message}");
        }
    }
}
