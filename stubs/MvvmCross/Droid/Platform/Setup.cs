// Stand-in for MvvmCross 3 (Cirrious) Droid: platform setup (setup singleton, MvxAndroidSetup, Android globals, top activity).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Runtime;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Droid;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Binding.Binders;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Droid.Binders;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Platform.Converters;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.CrossCore.Droid
{
	/// <summary>What Android code needs from the setup: the application context.</summary>
	public interface IMvxAndroidGlobals
	{
		Context ApplicationContext { get; }
	}
}

namespace Cirrious.CrossCore.Droid.Platform
{
	/// <summary>The activity the user sees now.</summary>
	public interface IMvxAndroidCurrentTopActivity
	{
		Activity Activity { get; }
	}

	/// <summary>The top (not finishing) activity of the phone's activity stack.</summary>
	public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
	{
		public Activity Activity
		{
			get { return StandInHost.TopActivity; }
		}
	}

	/// <summary>Base of the platform tasks: starts an intent on the top activity, or from the application with NewTask.</summary>
	public abstract class MvxAndroidTask
	{
		protected void StartActivity(Intent intent)
		{
			IMvxAndroidCurrentTopActivity top;
			var activity = Mvx.TryResolve(out top) ? top.Activity : StandInHost.TopActivity;
			if (activity != null)
			{
				activity.StartActivity(intent);
				return;
			}
			intent.AddFlags(ActivityFlags.NewTask);
			global::Android.App.Application.Context.StartActivity(intent);
		}

		/// <summary>Starts an intent for a result on the top activity; false when there is none.</summary>
		protected bool StartActivityForResult(int requestCode, Intent intent)
		{
			IMvxAndroidCurrentTopActivity top;
			var activity = Mvx.TryResolve(out top) ? top.Activity : StandInHost.TopActivity;
			if (activity == null)
				return false;
			activity.StartActivityForResult(intent, requestCode);
			return true;
		}
	}
}

namespace Cirrious.MvvmCross.Droid.Platform
{
	/// <summary>
	/// Holds the app's one setup. EnsureSingletonAvailable creates it for the application context (the app's
	/// non-abstract MvxAndroidSetup subclass with a (Context) constructor); EnsureInitialized runs its
	/// Initialize once.
	/// </summary>
	public class MvxAndroidSetupSingleton : MvxSingleton<MvxAndroidSetupSingleton>
	{
		private static readonly object CreateLock = new object();
		private readonly object _initializeLock = new object();
		private readonly MvxAndroidSetup _setup;
		private bool _initialized;

		protected MvxAndroidSetupSingleton(Context applicationContext)
		{
			_setup = CreateSetup(applicationContext);
		}

		public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
		{
			lock (CreateLock)
			{
				return Instance ?? new MvxAndroidSetupSingleton(applicationContext);
			}
		}

		public void EnsureInitialized()
		{
			lock (_initializeLock)
			{
				if (_initialized)
					return;
				_setup.Initialize();
				_initialized = true;
			}
		}

		private static MvxAndroidSetup CreateSetup(Context applicationContext)
		{
			var setupType = FindSetupType(applicationContext);
			if (setupType == null)
				throw new MvxException("Could not find a Setup class (a subclass of MvxAndroidSetup with a (Context) constructor) for {0}", applicationContext == null ? "null" : applicationContext.GetType().FullName);
			try
			{
				return (MvxAndroidSetup)Activator.CreateInstance(setupType, applicationContext);
			}
			catch (TargetInvocationException e)
			{
				throw new MvxException(e.InnerException ?? e, "Failed to create setup {0}", setupType.FullName);
			}
		}

		private static Type FindSetupType(Context applicationContext)
		{
			var assemblies = new List<Assembly>();
			if (applicationContext != null)
				assemblies.Add(applicationContext.GetType().Assembly);
			if (StandInHost.AppAssembly != null)
				assemblies.Add(StandInHost.AppAssembly);
			assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
			foreach (var assembly in assemblies.Distinct())
			{
				var found = MvxTypeScanning.TypesOf(assembly).FirstOrDefault(t =>
					typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { typeof(Context) }) != null);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	/// <summary>
	/// The app's setup. Initialize registers, in this order: the Android globals;
	/// runs the bootstrap actions; registers the plugin manager (plugin bootstraps load then); creates the
	/// app and loads its plugins; then registers the view-model loader, the presenter and
	/// view dispatcher, the top activity, the views container (request translator), the target-binding
	/// factories, the value converters and the binder.
	/// </summary>
	public abstract class MvxAndroidSetup : IMvxAndroidGlobals
	{
		private readonly Context _applicationContext;

		protected MvxAndroidSetup(Context applicationContext)
		{
			_applicationContext = applicationContext;
		}

		public Context ApplicationContext
		{
			get { return _applicationContext; }
		}

		public virtual Assembly ExecutableAssembly
		{
			get { return GetType().Assembly; }
		}

		public virtual void Initialize()
		{
			Mvx.RegisterSingleton<IMvxAndroidGlobals>(this);
			var resultSink = new MvxIntentResultSink();
			Mvx.RegisterSingleton<IMvxIntentResultSink>(resultSink);
			Mvx.RegisterSingleton<IMvxIntentResultSource>(resultSink);

			RunBootstrapActions();

			var pluginManager = CreatePluginManager();
			Mvx.RegisterSingleton<IMvxPluginManager>(pluginManager);

			var app = CreateApp();
			if (app == null)
				throw new MvxException("{0}.CreateApp returned null", GetType().Name);
			Mvx.RegisterSingleton<IMvxApplication>(app);
			app.LoadPlugins(pluginManager);

			Mvx.RegisterSingleton<IMvxViewModelLoader>(CreateViewModelLoader());

			var presenter = CreateViewPresenter();
			Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
			Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
			var dispatcher = new MvxAndroidViewDispatcher(presenter);
			Mvx.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
			Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
			Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());

			var container = CreateViewsContainer();
			container.AddViews(ViewAssemblies(), new[] { app.GetType().Assembly, ExecutableAssembly });
			Mvx.RegisterSingleton<IMvxViewsContainer>(container);
			Mvx.RegisterSingleton<IMvxAndroidViewsContainer>(container);
			Mvx.RegisterSingleton<IMvxAndroidViewModelRequestTranslator>(container);

			var targetFactories = new MvxTargetBindingFactoryRegistry();
			FillTargetFactories(targetFactories);
			Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targetFactories);

			var converters = new MvxValueConverterRegistry();
			foreach (var assembly in ValueConverterAssemblies(app).Distinct())
				converters.AddOrOverwriteFrom(assembly);
			Mvx.RegisterSingleton<IMvxValueConverterRegistry>(converters);
			Mvx.RegisterSingleton<IMvxValueConverterLookup>(converters);

			Mvx.RegisterSingleton<IMvxBinder>(CreateBinder());
		}

		protected abstract IMvxApplication CreateApp();

		protected virtual IMvxPluginManager CreatePluginManager()
		{
			return new MvxPluginManager();
		}

		protected virtual IMvxViewModelLoader CreateViewModelLoader()
		{
			return new MvxViewModelLoader();
		}

		protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
		{
			return new MvxAndroidViewPresenter();
		}

		protected virtual MvxAndroidViewsContainer CreateViewsContainer()
		{
			return new MvxAndroidViewsContainer();
		}

		protected virtual IMvxBinder CreateBinder()
		{
			return new MvxAndroidBinder();
		}

		protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
		{
		}

		/// <summary>Assemblies holding the app's views; a fresh list each time (overrides add to it).</summary>
		protected virtual IList<Assembly> AndroidViewAssemblies
		{
			get { return new List<Assembly> { typeof(MvxListView).Assembly, typeof(global::Android.Views.View).Assembly }; }
		}

		/// <summary>Assemblies whose IMvxBootstrapAction types run at start-up.</summary>
		protected virtual IEnumerable<Assembly> GetBootstrapOwningAssemblies()
		{
			return ViewAssemblies();
		}

		/// <summary>Assemblies whose public value converters are registered (by class name, and without "ValueConverter"/"Converter").</summary>
		protected virtual IEnumerable<Assembly> ValueConverterAssemblies(IMvxApplication app)
		{
			yield return typeof(MvxInvertedBooleanConverter).Assembly;
			yield return app.GetType().Assembly;
			yield return ExecutableAssembly;
		}

		private IList<Assembly> ViewAssemblies()
		{
			var list = AndroidViewAssemblies.Where(a => a != null).ToList();
			list.Insert(0, ExecutableAssembly);
			return list.Distinct().ToList();
		}

		private void RunBootstrapActions()
		{
			var types = GetBootstrapOwningAssemblies()
				.Distinct()
				.SelectMany(MvxTypeScanning.TypesOf)
				.Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null)
				.Distinct()
				.ToList();
			foreach (var type in types)
			{
				MvxTrace.Trace("Running bootstrap action {0}", type.Name);
				((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
			}
		}
	}

	internal static class MvxTypeScanning
	{
		public static IEnumerable<Type> TypesOf(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}
	}
}
