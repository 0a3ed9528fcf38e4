// Stand-in for Mono.Android (Xamarin.Android): Android.App.Application and Service.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	public class Application : ContextWrapper
	{
		private readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

		public Application()
		{
		}

		protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>The running app's application object.</summary>
		public static Context Context => StandInHost.Application;

		public virtual void OnCreate()
		{
		}

		public virtual void OnLowMemory()
		{
		}

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);

		internal IReadOnlyList<IActivityLifecycleCallbacks> Callbacks => callbacks.ToList();

		public interface IActivityLifecycleCallbacks : IJavaObject
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}
	}

	/// <summary>A background service: started and stopped through the context, run on the UI queue.</summary>
	public abstract class Service : ContextWrapper
	{
		protected Service()
		{
		}

		public virtual void OnCreate()
		{
		}

		public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

		public abstract IBinder OnBind(Intent intent);

		public virtual bool OnUnbind(Intent intent) => false;

		public virtual void OnTaskRemoved(Intent rootIntent)
		{
		}

		public void StopSelf() => UiQueue.Post(() => ServiceRegistry.Stop(GetType()));

		/// <summary>The ongoing notification while the service runs in the foreground, or null. It shows among the
		/// posted notifications until the service leaves the foreground or stops.</summary>
		public Notification ForegroundNotification { get; private set; }

		private int foregroundId;

		public void StartForeground(int id, Notification notification)
		{
			ForegroundNotification = notification;
			foregroundId = id;
			NotificationManager.Instance.Notify(id, notification);
		}

		public void StopForeground(bool removeNotification)
		{
			if (removeNotification && ForegroundNotification != null)
			{
				ForegroundNotification = null;
				NotificationManager.Instance.Cancel(foregroundId);
			}
		}
	}

	/// <summary>The running services, one instance per class.</summary>
	internal static class ServiceRegistry
	{
		private static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
		private static int startId;

		public static ComponentName Start(Context context, Intent intent)
		{
			var type = intent.ComponentType;
			if (type == null || !typeof(Service).IsAssignableFrom(type))
				return null;
			var copy = new Intent(intent);
			UiQueue.Post(() =>
			{
				var service = Get(type);
				// The value OnStartCommand returns is ignored here, so Sticky and the other
				// results change nothing; Android uses it to decide whether to restart a killed
				// service.
				service.OnStartCommand(copy, 0, ++startId);
			});
			return new ComponentName(context, type);
		}

		/// <summary>The running instance of a service class, created (OnCreate) when needed.</summary>
		public static Service Get(Type type)
		{
			if (!running.TryGetValue(type, out var service))
			{
				service = (Service)Activator.CreateInstance(type, true);
				running[type] = service;
				service.OnCreate();
			}
			return service;
		}

		public static bool Stop(Intent intent)
		{
			var type = intent.ComponentType;
			if (type == null || !running.ContainsKey(type))
				return false;
			UiQueue.Post(() => Stop(type));
			return true;
		}

		public static void Stop(Type type)
		{
			if (running.TryGetValue(type, out var service))
			{
				running.Remove(type);
				// Stopping here only drops the instance and removes its foreground notification;
				// no OnDestroy is ever called, unlike Android, which calls onDestroy on a service
				// when it stops.
				service.StopForeground(true);
			}
		}

		public static void Clear()
		{
			running.Clear();
		}
	}
}
