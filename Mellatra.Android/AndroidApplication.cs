/*
 * Bootstraps the Android process and tracks whether any of its activities are visible. On creation
 * the application sets the launch flag, hands a platform service provider to AppGlobal, logs
 * unhandled Android exceptions through Serilog, initialises the MvvmCross setup singleton and then
 * starts MellatraService, so setup has run before the service resolves IGeoDispatchService through
 * Mvx. Because the constructor registers the class for its own activity callbacks, every activity
 * start and stop passes through one counter; the first start resumes the data sync service and the
 * last stop pauses it.
 */
using System;
using Android.App;
using Android.OS;
using Cirrious.CrossCore;
using Serilog;
using Mellatra.Android.Services;
using Mellatra.Core.Infrastructure;
using Mellatra.Core;
using Android.Runtime;
using Cirrious.MvvmCross.Droid.Platform;

namespace Mellatra.Android
{
    [Application]
    public class MellatraApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Set true in OnCreate and not reset by this class.
        /// </summary>
        public static bool IsAppLaunching { get; set; }
        /// <summary>
        /// Activities between start and stop; 0 to 1 calls OnStarted, 1 to 0 calls OnStopped. Going
        /// from A to B, Android starts B (count 2) before stopping A (count 1), so sync isn't
        /// paused in between.
        /// </summary>
        int numActivitiesStarted;

        public MellatraApplication(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
        {
            // Registering in the constructor, before OnCreate, lets the first activity start be
            // counted.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnCreate()
        {
            base.OnCreate();
            IsAppLaunching = true;

            // AppGlobal must be ready before OnStarted and OnStopped use its DataSyncService and
            // before the service reads AppGlobal.Resources.
            AppGlobal.Initialize(new AndroidSystemServiceProvider());

            AndroidEnvironment.UnhandledExceptionRaiser += OnAndroidEnvironmentUnhandledExceptionRaiser;
            
            MvxAndroidSetupSingleton
                .EnsureSingletonAvailable(ApplicationContext)
                .EnsureInitialized();

            
            MellatraService.StartService(this.ApplicationContext);
        }

        void OnAndroidEnvironmentUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs unhandledExceptionEventArgs)
        {
            // The raised throwable is kept as the inner exception of a new Exception that carries
            // the handler's name.
            var ex = new Exception("OnAndroidEnvironmentUnhandledExceptionRaiser", unhandledExceptionEventArgs.Exception);
            if (ex != null)
                Log.Error($"HandleUnhandledException - {ex.Message} - {ex.StackTrace}");
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            // Forces a full collection when Android reports low memory.
            GC.Collect();
        }

        public void OnStopped()
        {
            Console.WriteLine("!!!!! Process Lifecycle OnStopped invoked.");
            AppGlobal.DataSyncService.Pause();
        }

        public void OnStarted()
        {
            Console.WriteLine("!!!!! Process Lifecycle OnStarted invoked.");
            AppGlobal.DataSyncService.Resume();
        }

        //  IActivityLifecycleCallbacks
        public Activity currentActivity { get; private set; }

        void IActivityLifecycleCallbacks.OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            Mvx.Trace(String.Format("Creating activity {0}", activity));
        }

        void IActivityLifecycleCallbacks.OnActivityDestroyed(Activity activity)
        {
            Mvx.Trace(String.Format("Destroyed activity {0}", activity));
        }

        void IActivityLifecycleCallbacks.OnActivityPaused(Activity activity)
        {
            Mvx.Trace(String.Format("Paused activity {0}", activity));
        }

        void IActivityLifecycleCallbacks.OnActivityResumed(Activity activity)
        {
            Mvx.Trace(String.Format("Resumed activity {0}", activity));
        }

        void IActivityLifecycleCallbacks.OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            Mvx.Trace(String.Format("Saved activity {0}", activity));
        }

        void IActivityLifecycleCallbacks.OnActivityStarted(Activity activity)
        {
            Mvx.Trace(String.Format("Started activity {0}", activity));
            // Holds the most recently started activity.
            currentActivity = activity;
            if (numActivitiesStarted == 0)
            {
                this.OnStarted();
            }

            numActivitiesStarted++;
        }

        void IActivityLifecycleCallbacks.OnActivityStopped(Activity activity)
        {
            Mvx.Trace(String.Format("Stoppped activity {0}", activity));
            // Cleared only when that same activity stops, so an older activity stopping late
            // leaves the newer one in place.
            if (currentActivity == activity)
                currentActivity = null;
            numActivitiesStarted--;
            if(numActivitiesStarted == 0)
            {
                this.OnStopped();
            }
        }
    }
}
