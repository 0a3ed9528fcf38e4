// Stand-in for MvvmCross 3 (Cirrious) CrossCore.Plugins: plugin loaders, the plugin manager and bootstrap actions.
using System;
using System.Collections.Generic;
using System.Reflection;
using Cirrious.CrossCore.Platform;

namespace Cirrious.CrossCore.Plugins
{
	/// <summary>A platform part of a plugin; Load() registers its services.</summary>
	public interface IMvxPlugin
	{
		void Load();
	}

	public interface IMvxPluginLoader
	{
		void EnsureLoaded();
	}

	public interface IMvxPluginManager
	{
		void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader;
	}

	/// <summary>Loads each plugin once: takes the loader's static Instance (or a new one) and calls EnsureLoaded().</summary>
	public class MvxPluginManager : IMvxPluginManager
	{
		private readonly HashSet<Type> _loaded = new HashSet<Type>();

		public void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader
		{
			EnsurePluginLoaded(typeof(TLoader));
		}

		public void EnsurePluginLoaded(Type loaderType)
		{
			lock (_loaded)
			{
				if (!_loaded.Add(loaderType))
					return;
			}
			GetLoader(loaderType).EnsureLoaded();
		}

		private static IMvxPluginLoader GetLoader(Type loaderType)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
			var property = loaderType.GetProperty("Instance", flags);
			if (property != null && typeof(IMvxPluginLoader).IsAssignableFrom(property.PropertyType))
				return (IMvxPluginLoader)property.GetValue(null);
			var field = loaderType.GetField("Instance", flags);
			if (field != null && typeof(IMvxPluginLoader).IsAssignableFrom(field.FieldType))
				return (IMvxPluginLoader)field.GetValue(null);
			return (IMvxPluginLoader)Activator.CreateInstance(loaderType);
		}
	}

	/// <summary>
	/// Base of the plugin loaders: Load() runs once per IoC container, so a fresh boot
	/// registers the plugin's services again.
	/// </summary>
	public abstract class MvxPluginLoaderBase : IMvxPluginLoader
	{
		private readonly object _lock = new object();
		private object _loadedInto;

		public void EnsureLoaded()
		{
			var container = Mvx.CurrentProvider;
			lock (_lock)
			{
				if (ReferenceEquals(_loadedInto, container))
					return;
				_loadedInto = container;
			}
			Load();
		}

		protected abstract void Load();
	}

	/// <summary>
	/// Loader of a plugin whose services come from its platform part: the type
	/// "&lt;loader namespace&gt;.Droid.Plugin" in a loaded assembly. Without one nothing is registered.
	/// </summary>
	public abstract class MvxPlatformPluginLoaderBase : MvxPluginLoaderBase
	{
		protected override void Load()
		{
			var name = GetType().Namespace + ".Droid.Plugin";
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var type = assembly.GetType(name, false);
				if (type != null && typeof(IMvxPlugin).IsAssignableFrom(type))
				{
					((IMvxPlugin)Activator.CreateInstance(type)).Load();
					return;
				}
			}
			MvxTrace.Trace("No platform plugin {0} is loaded; nothing registered", name);
		}
	}

	/// <summary>Makes sure the plugin is loaded as soon as a plugin manager is registered.</summary>
	public class MvxPluginBootstrapAction<TPluginLoader> : IMvxBootstrapAction
		where TPluginLoader : IMvxPluginLoader
	{
		public virtual void Run()
		{
			Mvx.CallbackWhenRegistered<IMvxPluginManager>(manager => manager.EnsurePluginLoaded<TPluginLoader>());
		}
	}
}
