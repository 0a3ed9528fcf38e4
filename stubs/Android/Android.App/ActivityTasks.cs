// Stand-in for Mono.Android (Xamarin.Android): the activity stack (launch modes, intent flags, results, lifecycle order).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	/// <summary>
	/// The one task of the app. Launches and finishes run on the UI queue. Lifecycle order: the caller is paused,
	/// the new activity is created, started and resumed, then the caller is stopped. Finishing pauses; the activity
	/// below then gets any result and is restarted and resumed; then the finishing one is stopped and destroyed.
	/// </summary>
	internal static class ActivityTasks
	{
		public static readonly List<Activity> Stack = new List<Activity>();

		public static Activity Top => Stack.LastOrDefault(a => !a.IsDestroyed);

		/// <summary>The topmost activity that is not finishing (the one the user sees once the queue has run).</summary>
		public static Activity Visible => Stack.LastOrDefault(a => !a.IsDestroyed && !a.IsFinishing);

		/// <summary>Launches posted but not run yet: a finish followed by a launch in the same turn does not bring
		/// the activity below back first (as on Android, where the new one simply takes the top).</summary>
		private static int pendingLaunches;

		public static void Start(Context from, Intent intent, int requestCode)
		{
			if (intent == null)
				throw new ArgumentNullException(nameof(intent));
			var caller = from as Activity;
			var type = intent.ComponentType;
			if (type == null)
			{
				StandInHost.RecordOutsideIntent(intent, caller, requestCode);
				return;
			}
			if (!typeof(Activity).IsAssignableFrom(type))
				throw new ActivityNotFoundException("Unable to find explicit activity class " + type.FullName);
			var copy = new Intent(intent);
			pendingLaunches++;
			UiQueue.Post(() =>
			{
				pendingLaunches--;
				Launch(type, copy, caller, requestCode);
			});
		}

		private static ActivityAttribute Info(Type type) => type.GetCustomAttribute<ActivityAttribute>(false) ?? new ActivityAttribute();

		private static void Launch(Type type, Intent intent, Activity caller, int requestCode)
		{
			var flags = intent.Flags;
			var info = Info(type);
			var mode = info.LaunchMode;

			if ((flags & ActivityFlags.NewTask) != 0 && (flags & ActivityFlags.ClearTask) != 0)
			{
				foreach (var a in Stack.Where(a => !a.IsDestroyed).Reverse().ToList())
					Remove(a);
			}
			else if ((flags & ActivityFlags.ClearTop) != 0 || mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance)
			{
				var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsDestroyed && !a.IsFinishing);
				if (existing != null)
				{
					foreach (var above in Stack.Skip(Stack.IndexOf(existing) + 1).Where(a => !a.IsDestroyed).Reverse().ToList())
						Remove(above);
					bool reuse = mode != LaunchMode.Multiple || (flags & ActivityFlags.SingleTop) != 0 || (flags & ActivityFlags.ClearTop) == 0;
					if (reuse)
					{
						Redeliver(existing, intent);
						return;
					}
					Remove(existing);
				}
			}
			else if ((mode == LaunchMode.SingleTop || (flags & ActivityFlags.SingleTop) != 0) && Visible is Activity top && top.GetType() == type)
			{
				Redeliver(top, intent);
				return;
			}

			var previous = Visible;
			Activity activity;
			try
			{
				activity = (Activity)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException ?? ex;
			}
			activity.Intent = intent;
			if (requestCode >= 0 && caller != null)
			{
				activity.ResultTo = caller;
				activity.RequestCode = requestCode;
			}
			if (previous != null && previous.Resumed)
			{
				previous.PerformPause();
				StandInHost.LifecycleCallbacks(c => c.OnActivityPaused(previous));
			}
			Stack.Add(activity);
			activity.PerformCreate(null);
			StandInHost.LifecycleCallbacks(c => c.OnActivityCreated(activity, null));
			if (activity.IsFinishing)
				return;
			activity.PerformStart();
			StandInHost.LifecycleCallbacks(c => c.OnActivityStarted(activity));
			Resume(activity);
			if (previous != null && previous != activity && !previous.IsDestroyed)
			{
				bool noHistory = Info(previous.GetType()).NoHistory || (previous.Intent?.Flags & ActivityFlags.NoHistory) != 0;
				if (previous.Started)
				{
					previous.PerformSaveInstanceState(new Bundle());
					previous.PerformStop();
					StandInHost.LifecycleCallbacks(c => c.OnActivityStopped(previous));
				}
				if (noHistory && !previous.IsFinishing)
					previous.Finish();
			}
		}

		/// <summary>An existing instance gets the intent through OnNewIntent and comes to the front.</summary>
		private static void Redeliver(Activity activity, Intent intent)
		{
			var current = Visible;
			if (current != null && current != activity && current.Resumed)
			{
				current.PerformPause();
				StandInHost.LifecycleCallbacks(c => c.OnActivityPaused(current));
			}
			if (activity.Resumed)
			{
				activity.PerformPause();
				StandInHost.LifecycleCallbacks(c => c.OnActivityPaused(activity));
			}
			activity.PerformNewIntent(intent);
			BringBack(activity);
		}

		private static void Resume(Activity activity)
		{
			foreach (var (code, result, data) in activity.pendingResults.ToList())
			{
				activity.pendingResults.RemoveAt(0);
				activity.PerformActivityResult(code, result, data);
			}
			if (activity.IsFinishing || activity.IsDestroyed)
				return;
			activity.PerformResume();
			StandInHost.LifecycleCallbacks(c => c.OnActivityResumed(activity));
			activity.Decor.DispatchAttachedToWindow();
			if (!StandInHost.HasDialogOver(activity))
				activity.OnWindowFocusChanged(true);
		}

		/// <summary>Restarts (if stopped) and resumes an activity that is on top again.</summary>
		private static void BringBack(Activity activity)
		{
			if (activity.IsDestroyed || activity.IsFinishing)
				return;
			if (!activity.Started)
			{
				activity.PerformStart();
				StandInHost.LifecycleCallbacks(c => c.OnActivityStarted(activity));
			}
			if (!activity.Resumed)
				Resume(activity);
		}

		/// <summary>Runs a finish: pause; the result goes to the caller; the one below comes back; then stop, destroy.</summary>
		public static void Destroy(Activity activity)
		{
			if (activity.IsDestroyed)
				return;
			bool wasTop = activity == Top;
			activity.IsFinishing = true;
			Remove(activity, wasTop && pendingLaunches == 0 ? Visible : null);
		}

		private static void Remove(Activity activity, Activity below = null)
		{
			activity.IsFinishing = true;
			if (activity.Resumed)
			{
				activity.PerformPause();
				StandInHost.LifecycleCallbacks(c => c.OnActivityPaused(activity));
			}
			if (activity.ResultTo != null && !activity.ResultTo.IsDestroyed)
				activity.ResultTo.pendingResults.Add((activity.RequestCode, activity.ResultCode, activity.ResultData));
			if (below != null)
				BringBack(below);
			if (activity.Started)
			{
				activity.PerformStop();
				StandInHost.LifecycleCallbacks(c => c.OnActivityStopped(activity));
			}
			StandInHost.DismissDialogsOf(activity);
			activity.PerformDestroy();
			StandInHost.LifecycleCallbacks(c => c.OnActivityDestroyed(activity));
			activity.Decor.DispatchDetachedFromWindow();
			Stack.Remove(activity);
		}

		/// <summary>Delivers an answer from an outside app (camera, gallery) to the activity that asked.</summary>
		public static void DeliverResult(Activity to, int requestCode, Result resultCode, Intent data)
		{
			if (to.IsDestroyed)
				return;
			if (to.Resumed)
			{
				to.PerformPause();
				to.PerformActivityResult(requestCode, resultCode, data);
				if (!to.IsFinishing)
				{
					to.PerformResume();
					to.OnWindowFocusChanged(true);
				}
				return;
			}
			to.pendingResults.Add((requestCode, resultCode, data));
			if (to == Visible)
				BringBack(to);
		}

		public static void Clear()
		{
			Stack.Clear();
			pendingLaunches = 0;
		}
	}

	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message)
		{
		}
	}
}
