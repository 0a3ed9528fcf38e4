// Stand-in for Xamarin.AndroidX.Core: ActivityCompat, NotificationCompat, ContextCompat, FileProvider, DrawableCompat.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;

namespace AndroidX.Core.App
{
	public static class ActivityCompat
	{
		public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);
	}

	public class NotificationCompat : Java.Lang.Object
	{
		public abstract class Style : Java.Lang.Object
		{
			internal abstract string Text { get; }
		}

		public class BigTextStyle : Style
		{
			private string bigText;

			public BigTextStyle BigText(string cs)
			{
				bigText = cs;
				return this;
			}

			internal override string Text => bigText;
		}

		public class Builder : Java.Lang.Object
		{
			private readonly string channelId;
			private string title;
			private string text;
			private int smallIcon;
			private PendingIntent contentIntent;
			private Style style;

			public Builder(Context context, string channelId)
			{
				this.channelId = channelId;
			}

			public Builder SetContentTitle(string title) { this.title = title; return this; }
			public Builder SetContentText(string text) { this.text = text; return this; }
			public Builder SetSmallIcon(int icon) { smallIcon = icon; return this; }
			public Builder SetContentIntent(PendingIntent intent) { contentIntent = intent; return this; }
			/// <summary>
			/// The flag is ignored in this stub, unlike AndroidX, where it sets whether the
			/// notification shows its timestamp.
			/// </summary>
			public Builder SetShowWhen(bool show) => this;
			public Builder SetStyle(Style style) { this.style = style; return this; }

			public Notification Build()
			{
				var n = new Notification(smallIcon, title) { ContentIntent = contentIntent };
				// A set big text replaces the content text here, while AndroidX keeps the content
				// text and shows the big text only when expanded.
				n.SetLatestEventInfo(null, title, style?.Text ?? text, contentIntent);
				n.ChannelId = channelId;
				return n;
			}
		}
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

		public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();
	}

	/// <summary>Hands out content: URIs for the app's files.</summary>
	public class FileProvider : Java.Lang.Object
	{
		/// <summary>
		/// Any file path gets a URI here, while AndroidX's FileProvider throws unless the file lies
		/// under a root configured for that authority.
		/// </summary>
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
			ContentResolver.Publish(authority, file.AbsolutePath);
	}
}

namespace AndroidX.Core.Graphics.Drawable
{
	public static class DrawableCompat
	{
		public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

		public static void SetTint(Android.Graphics.Drawables.Drawable drawable, Color tint) => drawable.Tint = tint;
	}
}
