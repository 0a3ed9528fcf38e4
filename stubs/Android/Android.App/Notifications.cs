// Stand-in for Mono.Android (Xamarin.Android): notifications (recorded with the host) and pending intents.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	public class Notification : Java.Lang.Object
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
		public string Description { get; set; }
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

		public IReadOnlyList<NotificationChannel> Channels => channels.Values.ToList();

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

		private PendingIntent(Context context, Intent intent)
		{
			this.context = context;
			Intent = intent;
		}

		public Intent Intent { get; }

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, new Intent(intent));

		/// <summary>Starts the activity, in a new task as from outside the app.</summary>
		public void Send()
		{
			var i = new Intent(Intent);
			i.AddFlags(ActivityFlags.NewTask);
			(StandInHost.Application ?? context).StartActivity(i);
		}
	}
}
