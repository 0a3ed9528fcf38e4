// Stand-in for Mono.Android (Xamarin.Android): Android.Content.Context and ContextWrapper over the stand-in phone's state.
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0,
		WorldReadable = 1,
		WorldWriteable = 2,
		Append = 0x8000,
	}

	/// <summary>Every context of the app shares the one app state kept by <see cref="StandInHost"/>.</summary>
	public abstract class Context : Java.Lang.Object
	{
		public const string NotificationService = "notification";
		public const string InputMethodService = "input_method";
		public const string ConnectivityService = "connectivity";
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string TelephonyService = "phone";
		public const string AlarmService = "alarm";

		protected Context()
		{
		}

		protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public virtual Resources Resources => Resources.App;

		public virtual Context ApplicationContext => (Context)StandInHost.Application ?? this;

		public virtual string PackageName => StandInHost.PackageName;

		public virtual PackageManager PackageManager => PackageManager.Instance;

		public virtual ContentResolver ContentResolver => ContentResolver.Instance;

		public virtual Java.IO.File FilesDir => Folder("files");

		public virtual Java.IO.File GetExternalFilesDir(string type) => Folder(type == null ? Path.Combine("sdcard", "Android", "data", PackageName, "files") : Path.Combine("sdcard", "Android", "data", PackageName, "files", type));

		private static Java.IO.File Folder(string relative)
		{
			var path = Path.Combine(StandInHost.DataDir, relative);
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		public virtual Java.Lang.Object GetSystemService(string name) => StandInHost.GetSystemService(name, this);

		public string GetString(int resId) => Resources.GetString(resId);

		public virtual void SetTheme(int resId)
		{
			ThemeResId = resId;
		}

		/// <summary>The theme set last (a Resource.Style id).</summary>
		public int ThemeResId { get; private set; }

		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(set, attrs);

		public virtual void StartActivity(Intent intent) => ActivityTasks.Start(this, intent, -1);

		public void StartActivity(Type type) => StartActivity(new Intent(this, type));

		public virtual ComponentName StartService(Intent service) => ServiceRegistry.Start(this, service);

		public virtual bool StopService(Intent service) => ServiceRegistry.Stop(service);

		/// <summary>
		/// This stub always returns null, even when the filter matches a sticky broadcast; Android
		/// returns the last sticky intent that matches.
		/// </summary>
		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => StandInHost.RegisterReceiver(receiver, filter);
		public virtual void UnregisterReceiver(BroadcastReceiver receiver) => StandInHost.UnregisterReceiver(receiver);

		/// <summary>
		/// Here a permission counts as granted only once a permission request has granted it, so a
		/// normal permission declared in the manifest reads Denied; Android grants normal
		/// permissions at install.
		/// </summary>
		public virtual Permission CheckSelfPermission(string permission) => StandInHost.IsPermissionGranted(permission) ? Permission.Granted : Permission.Denied;

		/// <summary>
		/// The mode argument is ignored in this stub; Android checks it and throws a
		/// SecurityException for the world-readable and world-writeable modes in apps targeting API
		/// 24 or later.
		/// </summary>
		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferencesFile.Open(name);
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper()
		{
		}

		protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}
	}

	public interface IDialogInterface : IJavaObject
	{
	}

	public interface IDialogInterfaceOnCancelListener : IJavaObject
	{
		void OnCancel(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnDismissListener : IJavaObject
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		/// <summary>The button (-1 positive, -2 negative, -3 neutral) or item index.</summary>
		public int Which { get; }
	}

	/// <summary>Receives broadcasts sent by the app or the host (e.g. network changes).</summary>
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver()
		{
		}

		public abstract void OnReceive(Context context, Intent intent);
	}
}
