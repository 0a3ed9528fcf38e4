// Stand-in for Mono.Android (Xamarin.Android): notifications (recorded with the host), pending intents and alarms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	public class Notification : Java.Lang.Object, IParcelable
	{
		public Notification()
		{
		}

		public Notification(int icon, string tickerText)
		{
			Icon = icon;
			TickerText = tickerText;
		}

		public int Icon { get; set; }
		public string TickerText { get; set; }
		public NotificationDefaults Defaults { get; set; }
		public NotificationFlags Flags { get; set; }
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public string ChannelId { get; internal set; }
		public PendingIntent ContentIntent { get; set; }

		public void SetLatestEventInfo(Context context, string contentTitle, string contentText, PendingIntent contentIntent)
		{
			Title = contentTitle;
			Text = contentText;
			ContentIntent = contentIntent;
		}

		public override string ToString() => Title + (string.IsNullOrEmpty(Text) ? string.Empty : ": " + Text);
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance)
		{
			Id = id;
			Name = name;
			Importance = importance;
		}

		public string Id { get; }
		public string Name { get; }
		public NotificationImportance Importance { get; }
		public NotificationVisibility LockscreenVisibility { get; set; }
	}

	/// <summary>Posted notifications are kept by id; the host lists and taps them.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		internal static NotificationManager Instance { get; } = new NotificationManager();

		private readonly Dictionary<int, Notification> posted = new Dictionary<int, Notification>();
		private readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

		public IReadOnlyDictionary<int, Notification> Posted
		{
			get { lock (posted) return new Dictionary<int, Notification>(posted); }
		}

		public void CreateNotificationChannel(NotificationChannel channel) => channels[channel.Id] = channel;

		public void Notify(int id, Notification notification)
		{
			lock (posted)
				posted[id] = notification;
		}

		public void Cancel(int id)
		{
			lock (posted)
				posted.Remove(id);
		}

		public void CancelAll()
		{
			lock (posted)
				posted.Clear();
		}

		/// <summary>A tap on a posted notification: its content intent is sent; auto-cancel ones go away.</summary>
		public bool Tap(int id)
		{
			Notification n;
			lock (posted)
				if (!posted.TryGetValue(id, out n))
					return false;
			if ((n.Flags & NotificationFlags.AutoCancel) != 0)
				Cancel(id);
			n.ContentIntent?.Send();
			return true;
		}
	}

	public class PendingIntent : Java.Lang.Object
	{
		private readonly Context context;
		private readonly int requestCode;
		private readonly bool broadcast;

		private PendingIntent(Context context, Intent intent, int requestCode = 0, bool broadcast = false)
		{
			this.context = context;
			Intent = intent;
			this.requestCode = requestCode;
			this.broadcast = broadcast;
		}

		public Intent Intent { get; }

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, new Intent(intent));

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, new Intent(intent), requestCode, true);

		/// <summary>The same operation as Android counts it: kind, request code, action, data and target class (not the extras).</summary>
		internal bool SameAs(PendingIntent other) => broadcast == other.broadcast && requestCode == other.requestCode && Intent.Action == other.Intent.Action
			&& Intent.DataString == other.Intent.DataString && Intent.ComponentType == other.Intent.ComponentType;

		/// <summary>Sends the broadcast, or starts the activity in a new task as from outside the app.</summary>
		public void Send()
		{
			var i = new Intent(Intent);
			if (broadcast)
			{
				StandInHost.SendBroadcast(i);
				return;
			}
			i.AddFlags(ActivityFlags.NewTask);
			(StandInHost.Application ?? context).StartActivity(i);
		}
	}

	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1,
	}

	/// <summary>Alarms wait for their wall-clock time, then go onto the UI queue and send their pending intent.</summary>
	public class AlarmManager : Java.Lang.Object
	{
		internal static AlarmManager Instance { get; } = new AlarmManager();

		private readonly List<(PendingIntent Operation, Timer Timer, Action Fire)> alarms = new List<(PendingIntent, Timer, Action)>();

		/// <summary>Sends the operation at triggerAtMillis (milliseconds since 1970, UTC); it replaces an alarm for the same operation.</summary>
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Cancel(operation);
			Action fire = null;
			fire = () =>
			{
				lock (alarms)
					if (alarms.RemoveAll(a => a.Fire == fire) == 0)
						return;
				operation.Send();
			};
			long wait = Math.Max(0, triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			var timer = new Timer(_ => UiQueue.Post(fire));
			lock (alarms)
				alarms.Add((operation, timer, fire));
			timer.Change(wait, Timeout.Infinite);
		}

		public void Cancel(PendingIntent operation)
		{
			lock (alarms)
			{
				alarms.Where(a => a.Operation.SameAs(operation)).ToList().ForEach(a => a.Timer.Dispose());
				alarms.RemoveAll(a => a.Operation.SameAs(operation));
			}
		}

		internal void Clear()
		{
			lock (alarms)
			{
				alarms.ForEach(a => a.Timer.Dispose());
				alarms.Clear();
			}
		}
	}
}
