// Stand-in for Mono.Android (Xamarin.Android): the host side of the phone stand-in (start, UI queue pump, screens, records).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Runtime
{
	/// <summary>An intent for another app (dialer, mail, browser, camera, settings, ...), as the app sent it.</summary>
	public sealed class OutsideIntent
	{
		internal OutsideIntent(Intent intent, Activity caller, int requestCode)
		{
			Intent = intent;
			Caller = caller;
			RequestCode = requestCode;
		}

		public Intent Intent { get; }

		/// <summary>The activity that sent it (null when sent from another context).</summary>
		public Activity Caller { get; }

		/// <summary>The request code of StartActivityForResult, or -1.</summary>
		public int RequestCode { get; }

		/// <summary>True once a for-result request has been answered.</summary>
		public bool Answered { get; internal set; }

		public bool WantsResult => RequestCode >= 0 && Caller != null;

		public override string ToString() => Intent.ToString();
	}

	/// <summary>
	/// The host API the phone stand-in drives the app with. All calls are made on the host's thread, which
	/// becomes the app's UI thread in <see cref="Start(Type, Type, string)"/>:
	/// <list type="bullet">
	/// <item><c>Start(appType or app, launcherActivity, dataDir)</c>: sets the data folder (HOME too, so
	/// Environment.SpecialFolder.Personal is DataDir/Documents), installs the UI SynchronizationContext, creates the
	/// Application (ctor (IntPtr, JniHandleOwnership) or ()), calls OnCreate, starts the launcher, runs until idle.</item>
	/// <item><c>RunUntilIdle(timeout)</c> / <c>Pump()</c>: runs the UI queue until nothing is due, no async-void
	/// method is pending, no progress dialog shows and nothing was posted for <see cref="QuietPeriod"/>; delayed posts
	/// within <see cref="AutoAdvanceLimit"/> run by moving the clock (<c>AdvanceTime</c> moves it by hand).</item>
	/// <item>Screens: <c>TopActivity</c>, <c>Activities</c>, <c>Dialogs</c>/<c>CurrentDialog</c>, <c>Back()</c>,
	/// <c>PressKey(Keycode)</c>, <c>OptionsMenu()</c>/<c>SelectMenuItem(title)</c>.</item>
	/// <item>Records: <c>Toasts</c>, <c>OutsideIntents</c>, <c>Notifications</c>/<c>TapNotification(id)</c>,
	/// <c>Crashes</c>, <c>Warnings</c>, <c>LogLines</c>.</item>
	/// <item>Device: <c>NetworkConnected</c> (a change is broadcast), <c>LocationEnabled</c>, <c>MoveTo(lat, lng)</c>, <c>GrantPermissions</c>
	/// (granted ones are kept in the data folder),
	/// <c>DeliverScan(code)</c>, <c>AnswerImageRequest(ok)</c>, <c>AnswerRequest(result, data)</c>,
	/// <c>SendBroadcast(intent)</c>, <c>DeliverPushMessage(data)</c>.</item>
	/// </list>
	/// </summary>
	public static class StandInHost
	{
		private static readonly List<Dialog> dialogs = new List<Dialog>();
		private static readonly List<string> toasts = new List<string>();
		private static readonly List<OutsideIntent> outside = new List<OutsideIntent>();
		private static readonly List<Exception> crashes = new List<Exception>();
		private static readonly List<string> warnings = new List<string>();
		private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
		private static readonly HashSet<string> granted = new HashSet<string>();
		private static SynchronizationContext previousContext;
		private static bool networkConnected = true;
		private static int imageCount;
		private static Type launcher;
		private static int pushNotifications;

		// --- set-up ---

		/// <summary>The app's assembly: its Resource class and embedded layouts and values are used.</summary>
		public static Assembly AppAssembly { get; set; }

		/// <summary>The app's data folder (shared_prefs, files, databases, sdcard, ...).</summary>
		public static string DataDir { get; private set; } = Path.Combine(Path.GetTempPath(), "mellatra-standin");

		public static string PackageName { get; set; } = "mellatra.android";

		public static string VersionName { get; set; } = "1.0";

		public static int VersionCode { get; set; } = 1;

		public static Application Application { get; private set; }

		public static void Start(Type applicationType, Type launcherActivity, string dataDir)
		{
			Prepare(applicationType ?? launcherActivity, dataDir);
			Application app = null;
			UiQueue.Run(() => app = CreateApplication(applicationType));
			Launch(app ?? new Application(), launcherActivity);
		}

		private static Application CreateApplication(Type type)
		{
			if (type == null)
				return new Application();
			var withHandle = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
			try
			{
				if (withHandle != null)
					return (Application)withHandle.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer });
				return (Application)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException ?? ex;
			}
		}

		private static void Prepare(Type appType, string dataDir)
		{
			ResetState();
			DataDir = Path.GetFullPath(dataDir);
			Directory.CreateDirectory(Path.Combine(DataDir, "files"));
			// .NET maps SpecialFolder.Personal to $HOME/Documents when it exists: the app's own files live there.
			Directory.CreateDirectory(Path.Combine(DataDir, "Documents"));
			System.Environment.SetEnvironmentVariable("HOME", DataDir);
			if (File.Exists(PermissionsFile))
				lock (granted)
					granted.UnionWith(File.ReadAllLines(PermissionsFile));
			if (AppAssembly == null && appType != null)
				AppAssembly = appType.Assembly;
			UiQueue.UiThread = Thread.CurrentThread;
			previousContext = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
		}

		private static void Launch(Application application, Type launcherActivity)
		{
			Application = application;
			launcher = launcherActivity;
			UiQueue.Run(application.OnCreate);
			IssuePushToken();
			if (launcherActivity != null)
			{
				var intent = new Intent(application, launcherActivity).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
				UiQueue.Run(() => application.StartActivity(intent));
			}
			RunUntilIdle();
		}

		/// <summary>Ends the app: every activity is destroyed, the UI queue emptied, the thread's context restored.</summary>
		public static void Stop()
		{
			if (UiQueue.UiThread == Thread.CurrentThread)
			{
				KillApp();
				SynchronizationContext.SetSynchronizationContext(previousContext);
			}
			ResetState();
			UiQueue.UiThread = null;
		}

		private static void ResetState()
		{
			UiQueue.Clear();
			ActivityTasks.Clear();
			ServiceRegistry.Clear();
			lock (dialogs) dialogs.Clear();
			lock (toasts) toasts.Clear();
			lock (outside) outside.Clear();
			lock (crashes) crashes.Clear();
			lock (warnings) warnings.Clear();
			lock (receivers) receivers.Clear();
			lock (granted) granted.Clear();
			NotificationManager.Instance.CancelAll();
			AlarmManager.Instance.Clear();
			LocationManager.Instance.Clear();
			SharedPreferencesFile.Forget();
			ResourceTable.Reset();
			AndroidEnvironment.ClearHandlers();
			networkConnected = true;
			LocationEnabled = true;
			GrantPermissions = true;
			Application = null;
		}

		// --- the UI queue ---

		/// <summary>How long the queue must stay empty before the app counts as idle.</summary>
		public static TimeSpan QuietPeriod { get; set; } = TimeSpan.FromMilliseconds(40);

		/// <summary>How far RunUntilIdle may move the clock to run delayed posts (Handler.PostDelayed, ...).</summary>
		public static TimeSpan AutoAdvanceLimit { get; set; } = TimeSpan.FromSeconds(10);

		/// <summary>Extra "still working" checks (e.g. a loading indicator of another stand-in).</summary>
		public static IList<Func<bool>> BusyChecks { get; } = new List<Func<bool>>();

		/// <summary>True while async-void work is pending, a progress dialog shows, or a busy check says so.</summary>
		public static bool IsBusy
		{
			get
			{
				if (UiQueue.PendingOperations > 0)
					return true;
				lock (dialogs)
					if (dialogs.Any(d => d is ProgressDialog && d.IsShowing))
						return true;
				foreach (var check in BusyChecks.ToList())
					if (check())
						return true;
				return false;
			}
		}

		/// <summary>Runs the UI queue until the app is idle. Returns false if it was still busy at the timeout.</summary>
		public static bool RunUntilIdle(TimeSpan? timeout = null)
		{
			if (!UiQueue.IsUiThread)
				throw new InvalidOperationException("RunUntilIdle must be called on the thread that started the app");
			var deadline = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(15));
			var advanced = TimeSpan.Zero;
			while (true)
			{
				if (UiQueue.RunOne())
					continue;
				var next = UiQueue.NextDueIn();
				if (IsBusy)
				{
					var left = deadline - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
						return false;
					var wait = TimeSpan.FromMilliseconds(20);
					if (next.HasValue && next.Value < wait)
						wait = next.Value;
					UiQueue.Wait(wait);
					continue;
				}
				var quiet = QuietPeriod;
				if (next.HasValue && next.Value < quiet)
					quiet = next.Value;
				if (UiQueue.Wait(quiet) || UiQueue.RunOne() || IsBusy)
					continue;
				next = UiQueue.NextDueIn();
				if (next.HasValue && next.Value > TimeSpan.Zero && advanced + next.Value <= AutoAdvanceLimit)
				{
					UiQueue.Advance(next.Value);
					advanced += next.Value;
					continue;
				}
				return true;
			}
		}

		/// <summary>Draws the windows that show (the top activity, then the open dialogs), as a frame on the phone does.</summary>
		public static void DrawFrame() => UiQueue.Run(() =>
		{
			var canvas = new Android.Graphics.Canvas();
			TopActivity?.ContentRoot?.Draw(canvas);
			foreach (var dialog in Dialogs)
				dialog.ContentRoot?.Draw(canvas);
		});

		/// <summary>Runs host work on the UI thread now; an exception is recorded as a crash, as for the app's own work.</summary>
		public static void Run(Action action) => UiQueue.Run(action);

		// --- screens ---

		/// <summary>The activity on top (not finishing), or null.</summary>
		public static Activity TopActivity => ActivityTasks.Visible;

		/// <summary>The activity stack, bottom first.</summary>
		public static IReadOnlyList<Activity> Activities => ActivityTasks.Stack.Where(a => !a.IsDestroyed).ToList();

		/// <summary>Dialogs showing, oldest first.</summary>
		public static IReadOnlyList<Dialog> Dialogs
		{
			get { lock (dialogs) return dialogs.Where(d => d.IsShowing).ToList(); }
		}

		public static Dialog CurrentDialog => Dialogs.LastOrDefault();

		/// <summary>The Back key: cancels the current (cancelable) dialog, else goes to the top activity.</summary>
		public static bool Back()
		{
			var dialog = CurrentDialog;
			if (dialog != null)
			{
				UiQueue.Run(dialog.OnBackPressed);
				return true;
			}
			return PressKey(Keycode.Back);
		}

		/// <summary>A key press (down, then up) on the top activity.</summary>
		public static bool PressKey(Keycode key)
		{
			var top = TopActivity;
			if (top == null)
				return false;
			bool handled = false;
			UiQueue.Run(() =>
			{
				handled = top.OnKeyDown(key, new KeyEvent(KeyEventActions.Down, key));
				if (!handled)
					handled = top.OnKeyUp(key, new KeyEvent(KeyEventActions.Up, key));
			});
			return handled;
		}

		private static IMenu optionsMenu;

		/// <summary>The options menu of the top activity, built by its OnCreateOptionsMenu (null when it has none).</summary>
		public static IMenu OptionsMenu()
		{
			var top = TopActivity;
			if (top == null)
				return null;
			var menu = new OptionsMenu();
			bool show = false;
			UiQueue.Run(() => show = top.OnCreateOptionsMenu(menu));
			optionsMenu = show ? menu : null;
			return optionsMenu;
		}

		/// <summary>Selects an options-menu item by title (OnOptionsItemSelected).</summary>
		public static bool SelectMenuItem(string title)
		{
			var menu = OptionsMenu();
			var top = TopActivity;
			if (menu == null || top == null)
				return false;
			for (int i = 0; i < menu.Size(); i++)
			{
				var item = menu.GetItem(i);
				if (string.Equals(item.TitleFormatted?.ToString(), title, StringComparison.OrdinalIgnoreCase) && item.IsVisible && item.IsEnabled)
				{
					UiQueue.Run(() => top.OnOptionsItemSelected(item));
					return true;
				}
			}
			return false;
		}

		internal static void DialogShown(Dialog dialog)
		{
			bool first;
			lock (dialogs)
			{
				first = !dialogs.Any(d => d.OwnerActivity == dialog.OwnerActivity && d.IsShowing && d != dialog);
				dialogs.Remove(dialog);
				dialogs.Add(dialog);
			}
			var owner = dialog.OwnerActivity;
			if (first && owner != null && owner.IsResumed)
				owner.OnWindowFocusChanged(false);
		}

		internal static void DialogDismissed(Dialog dialog)
		{
			lock (dialogs)
				dialogs.Remove(dialog);
			var owner = dialog.OwnerActivity;
			if (owner != null && owner.IsResumed && !HasDialogOver(owner))
				owner.OnWindowFocusChanged(true);
		}

		internal static bool HasDialogOver(Activity activity)
		{
			lock (dialogs)
				return dialogs.Any(d => d.OwnerActivity == activity && d.IsShowing);
		}

		internal static void DismissDialogsOf(Activity activity)
		{
			List<Dialog> owned;
			lock (dialogs)
				owned = dialogs.Where(d => d.OwnerActivity == activity).ToList();
			foreach (var d in owned)
				d.Dismiss();
		}

		internal static void LifecycleCallbacks(Action<Application.IActivityLifecycleCallbacks> call)
		{
			if (Application == null)
				return;
			foreach (var c in Application.Callbacks)
				call(c);
		}

		// --- records ---

		public static IReadOnlyList<string> Toasts
		{
			get { lock (toasts) return toasts.ToList(); }
		}

		public static IReadOnlyList<OutsideIntent> OutsideIntents
		{
			get { lock (outside) return outside.ToList(); }
		}

		/// <summary>The latest outside for-result request not yet answered (camera, gallery, ...), or null.</summary>
		public static OutsideIntent PendingRequest
		{
			get { lock (outside) return outside.LastOrDefault(o => o.WantsResult && !o.Answered); }
		}

		/// <summary>Exceptions that escaped the app's UI work (a phone would have crashed), oldest first.</summary>
		public static IReadOnlyList<Exception> Crashes
		{
			get { lock (crashes) return crashes.ToList(); }
		}

		/// <summary>Stand-in warnings: missing resources, generated ids, ...</summary>
		public static IReadOnlyList<string> Warnings
		{
			get { lock (warnings) return warnings.ToList(); }
		}

		/// <summary>Also write Android.Util.Log lines to standard error.</summary>
		public static bool EchoLogcat { get; set; }

		public static IReadOnlyDictionary<int, Notification> Notifications => NotificationManager.Instance.Posted;

		public static bool TapNotification(int id)
		{
			bool tapped = false;
			UiQueue.Run(() => tapped = NotificationManager.Instance.Tap(id));
			return tapped;
		}

		internal static void RecordToast(string text)
		{
			lock (toasts)
				toasts.Add(text ?? string.Empty);
		}

		internal static void RecordOutsideIntent(Intent intent, Activity caller, int requestCode)
		{
			lock (outside)
				outside.Add(new OutsideIntent(new Intent(intent), caller, requestCode));
		}

		internal static void ReportCrash(Exception ex)
		{
			lock (crashes)
				crashes.Add(ex);
			AndroidEnvironment.Raise(ex);
		}

		internal static void Warn(string message)
		{
			lock (warnings)
				if (!warnings.Contains(message))
					warnings.Add(message);
		}

		internal static void Logcat(Android.Util.LogPriority priority, string tag, string message)
		{
			var line = "VDIWEA"[Math.Max(0, Math.Min(5, (int)priority - 2))] + "/" + tag + ": " + message;
			if (EchoLogcat)
				Console.Error.WriteLine(line);
		}

		// --- device ---

		/// <summary>Whether the phone has a network. A change is broadcast (ConnectivityManager.ConnectivityAction).</summary>
		public static bool NetworkConnected
		{
			get => networkConnected;
			set
			{
				if (networkConnected == value)
					return;
				networkConnected = value;
				SendBroadcast(new Intent(ConnectivityManager.ConnectivityAction));
			}
		}

		public static bool LocationEnabled { get; set; } = true;

		/// <summary>The phone is now at this place: the app's location listeners get a fix.</summary>
		public static void MoveTo(double latitude, double longitude) => LocationManager.Instance.MoveTo(latitude, longitude);

		/// <summary>The permissions the user granted, one a line, kept as the phone keeps them across app starts.</summary>
		private static string PermissionsFile => Path.Combine(DataDir, "granted_permissions");

		/// <summary>The user's answer to permission requests (granted by default).</summary>
		public static bool GrantPermissions { get; set; } = true;

		internal static bool IsPermissionGranted(string permission)
		{
			lock (granted)
				return granted.Contains(permission);
		}

		internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
		{
			UiQueue.Post(() =>
			{
				var results = permissions.Select(p => GrantPermissions ? Permission.Granted : Permission.Denied).ToArray();
				if (GrantPermissions)
					lock (granted)
					{
						foreach (var p in permissions)
							granted.Add(p);
						File.WriteAllLines(PermissionsFile, granted);
					}
				if (!activity.IsDestroyed)
					activity.PerformRequestPermissionsResult(requestCode, permissions, results);
			});
		}

		internal static Java.Lang.Object GetSystemService(string name, Context context)
		{
			switch (name)
			{
				case Context.NotificationService: return NotificationManager.Instance;
				case Context.InputMethodService: return InputMethodManager.Instance;
				case Context.ConnectivityService: return ConnectivityManager.Instance;
				case Context.LayoutInflaterService: return LayoutInflater.From(context);
				case Context.LocationService: return LocationManager.Instance;
				case Context.AlarmService: return AlarmManager.Instance;
				case Context.TelephonyService: return new Android.Telephony.TelephonyManager();
				default: return null;
			}
		}

		internal static Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers)
				receivers.Add((receiver, filter));
			// Always null here. Android returns the last sticky broadcast that matches the filter.
			return null;
		}

		internal static void UnregisterReceiver(BroadcastReceiver receiver)
		{
			// A receiver that was never registered is ignored here. Android throws
			// IllegalArgumentException.
			lock (receivers)
				receivers.RemoveAll(r => r.Receiver == receiver);
		}

		/// <summary>Sends a broadcast to the registered receivers whose filter has its action (on the UI queue).</summary>
		public static void SendBroadcast(Intent intent)
		{
			var copy = new Intent(intent);
			UiQueue.Post(() =>
			{
				var context = (Context)Application;
				if (copy.ComponentType != null && typeof(BroadcastReceiver).IsAssignableFrom(copy.ComponentType))
				{
					((BroadcastReceiver)Activator.CreateInstance(copy.ComponentType, true)).OnReceive(context, copy);
					return;
				}
				List<BroadcastReceiver> targets;
				lock (receivers)
					targets = receivers.Where(r => copy.Action != null && r.Filter.HasAction(copy.Action)).Select(r => r.Receiver).ToList();
				foreach (var r in targets)
					r.OnReceive(context, copy);
			});
		}

		/// <summary>
		/// A push message with the given data reaches the app's messaging service(s) and shows as a notification, as
		/// Firebase shows one: its tap starts the launcher activity with the data as extras. False if the app has no service.
		/// </summary>
		public static bool DeliverPushMessage(IDictionary<string, string> data)
		{
			var types = AppServiceTypes(typeof(Firebase.Messaging.FirebaseMessagingService));
			foreach (var type in types)
			{
				var intent = new Intent(Firebase.Messaging.FirebaseMessagingService.MessagingEvent) { ComponentType = type };
				foreach (var kv in data)
					intent.PutExtra(kv.Key, kv.Value);
				UiQueue.Post(() => ((Firebase.Messaging.FirebaseMessagingService)ServiceRegistry.Get(type)).HandleIntent(intent));
			}
			if (types.Count > 0 && launcher != null)
			{
				var tap = new Intent(Application, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
				foreach (var kv in data)
					tap.PutExtra(kv.Key, kv.Value);
				var notification = new Notification { Flags = NotificationFlags.AutoCancel };
				notification.SetLatestEventInfo(Application, "Push message", string.Join(" ", data.Select(kv => kv.Key + "=" + kv.Value)),
					PendingIntent.GetActivity(Application, 0, tap, PendingIntentFlags.OneShot));
				NotificationManager.Instance.Notify(++pushNotifications, notification);
			}
			return types.Count > 0;
		}

		/// <summary>On the app's first start Firebase issues a registration token (kept in the app's data) and hands it to the messaging service(s).</summary>
		private static void IssuePushToken()
		{
			var prefs = Application.GetSharedPreferences("com.google.firebase.messaging", FileCreationMode.Private);
			if (prefs.GetString("token", null) != null)
				return;
			string token = Guid.NewGuid().ToString("N");
			prefs.Edit().PutString("token", token).Commit();
			foreach (var type in AppServiceTypes(typeof(Firebase.Messaging.FirebaseMessagingService)))
				UiQueue.Post(() => ((Firebase.Messaging.FirebaseMessagingService)ServiceRegistry.Get(type)).OnNewToken(token));
		}

		private static List<Type> AppServiceTypes(Type baseType)
		{
			if (AppAssembly == null)
				return new List<Type>();
			Type[] types;
			try { types = AppAssembly.GetTypes(); }
			catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
			return types.Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract).ToList();
		}

		/// <summary>The camera sees a code: it goes to the scanner view of the top activity, if one is scanning.</summary>
		public static bool DeliverScan(string text, ZXing.BarcodeFormat format = ZXing.BarcodeFormat.QR_CODE)
		{
			var scanner = FindView<EDMTDev.ZXingXamarinAndroid.ZXingScannerView>(TopActivity?.ContentRoot);
			if (scanner == null)
				return false;
			bool delivered = false;
			UiQueue.Run(() => delivered = scanner.Deliver(text, format));
			return delivered;
		}

		private static T FindView<T>(View root) where T : View
		{
			if (root is T found)
				return found;
			if (root is ViewGroup g)
				foreach (var c in g.Children)
				{
					var inner = FindView<T>(c);
					if (inner != null)
						return inner;
				}
			return null;
		}

		/// <summary>
		/// Answers the pending camera or gallery request with a generated image file (a plain PNG of the given
		/// size): the camera writes it to the request's output URI; the gallery returns a content: URI for it.
		/// With ok false the request is canceled. Returns false when no request is pending.
		/// </summary>
		public static bool AnswerImageRequest(bool ok = true, int width = 640, int height = 480)
		{
			var request = PendingRequest;
			if (request == null)
				return false;
			if (!ok)
				return AnswerRequest(Result.Canceled, null);
			var intent = request.Intent;
			Intent data = new Intent();
			if (intent.Action == Android.Provider.MediaStore.ActionImageCapture)
			{
				var output = intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
				var path = ContentResolver.FilePathOf(output) ?? Path.Combine(DataDir, "sdcard", "DCIM", "Camera", $"IMG_{++imageCount:0000}.jpg");
				WriteImage(path, width, height);
				if (output == null)
					data.SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)));
			}
			else
			{
				var path = Path.Combine(DataDir, "sdcard", "DCIM", "Gallery", $"IMG_{++imageCount:0000}.jpg");
				WriteImage(path, width, height);
				data.SetData(ContentResolver.Publish("media", path));
			}
			return AnswerRequest(Result.Ok, data);
		}

		private static void WriteImage(string path, int width, int height)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var file = File.Create(path))
				Android.Graphics.ImageFiles.WritePng(file, width, height);
		}

		/// <summary>Answers the pending outside request with a result (delivered through OnActivityResult).</summary>
		public static bool AnswerRequest(Result resultCode, Intent data)
		{
			var request = PendingRequest;
			if (request == null)
				return false;
			request.Answered = true;
			UiQueue.Post(() => ActivityTasks.DeliverResult(request.Caller, request.RequestCode, resultCode, data));
			return true;
		}

		/// <summary>The app killed its own process: every activity is destroyed at once.</summary>
		internal static void KillApp()
		{
			foreach (var a in ActivityTasks.Stack.Where(a => !a.IsDestroyed).Reverse().ToList())
			{
				a.IsFinishing = true;
				UiQueue.Run(() => ActivityTasks.Destroy(a));
			}
		}
	}
}
