/*
 * Receives Firebase push messages and token refreshes about work orders. Each intent carries an id
 * extra and a type extra. HandleNotification uses the type to clear the matching PM or TR
 * last-sync marker and then starts the data sync. HandleNotificationTap turns the same extras into
 * a job name and a numeric id and passes them to a caller-supplied action. Both static handlers
 * return early when the extras, or either key, are missing.
 */
using System;
using Mellatra.Core;
using Android.App;
using Mellatra.Android;
using Firebase.Messaging;
using Serilog;
using Newtonsoft.Json.Linq;
using Android.Content;

namespace Mellatra.Android
{
    /// <summary>
    /// Firebase notification service.
    /// Used to translate & receive Firebase push notifications.
    /// </summary>
    [Service(Exported = true), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	public class FirebaseNotificationService : FirebaseMessagingService
	{
        // Message keys
        private static string WoIdKey = "id";
        private static string WoTypeKey = "type";

        // Message Values
        private static string TrWoType = "Tr";
        private static string PmWoType = "Pm";

		// The refreshed token is saved through AppGlobal before the base service handles it.
		public override void OnNewToken(string fcmToken)
		{
			Log.Information("FirebaseNotificationService - On Token Refresh");
			AppGlobal.SavePushToken (fcmToken, true);
			base.OnNewToken(fcmToken);
		}

		public override void HandleIntent (Intent intent)
		{
			// Runs the work-order handling before the base class processes the intent.
			HandleNotification(intent);
			base.HandleIntent (intent);
		}

		public static void HandleNotification(Intent intent) {
			if (intent.Extras == null)
			{
				return;
			}

			var woId = intent.Extras.GetString(WoIdKey);
			var woType = intent.Extras.GetString(WoTypeKey);
			if (woId == null || woType == null)
			{
				return;
			}

			// Any type value reaches the sync run below. Only "Pm" and "Tr" also clear a last-sync
			// marker first.
			Log.Information("FirebaseNotificationService: Got workorder push notification: id {0} type {1}", woId, woType);

			// Delete last sync to force full sync
			if (woType == PmWoType)
			{
				AppGlobal.DataSyncService.ClearLastSync("PM");
			}
			if (woType == TrWoType)
			{
				AppGlobal.DataSyncService.ClearLastSync("TR");
			}

			// Run data sync service as notification might contain new workorders
			AppGlobal.DataSyncService.Run();
		}

		public static bool HandleNotificationTap(Intent intent, Action<string, int> tapAction)
		{
			if (intent.Extras == null)
			{
				return false;
			}

			var woId = intent.Extras.GetString(WoIdKey);
			var woType = intent.Extras.GetString(WoTypeKey);
			if (woId == null || woType == null)
			{
				return false;
			}

			Log.Information("FirebaseNotificationService: User tapped on workorder notification: id {0} type {1}", woId, woType);

			// Convert.ToInt32 throws a FormatException for a non-numeric id, and the tap action is
			// then not reached.
			int id = Convert.ToInt32(woId);
			// For a type other than "Pm" or "Tr", the job type stays empty and is still passed on.
			// For example, type "X" with id "7" calls tapAction("", 7).
			string jobType = "";
			if (woType == PmWoType)
			{
				jobType = "WorkOrderPm";
			}
			else if (woType == TrWoType)
			{
				jobType = "WorkOrderTr";
			}

			tapAction(jobType, id);

			// True means both extras were present and the tap action ran.
			return true;
		}
	}
}
