// Stand-in for MvvmCross 3 (Cirrious) CrossCore: the static Mvx entry point (IoC and trace).
using System;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;

namespace Cirrious.CrossCore
{
	public static class Mvx
	{
		private static readonly object CreateLock = new object();

		/// <summary>The current container; one is created on first use.</summary>
		private static IMvxIoCProvider Provider
		{
			get
			{
				var provider = MvxSingleton<IMvxIoCProvider>.Instance;
				if (provider != null)
					return provider;
				lock (CreateLock)
				{
					// MvvmCross's Mvx fails when no container was set up; this stub instead makes
					// one on first use through MvxSimpleIoCContainer.Initialize.
					return MvxSingleton<IMvxIoCProvider>.Instance ?? MvxSimpleIoCContainer.Initialize();
				}
			}
		}

		internal static IMvxIoCProvider CurrentProvider
		{
			get { return Provider; }
		}

		public static T Resolve<T>() where T : class
		{
			return (T)Provider.Resolve(typeof(T));
		}

		public static bool TryResolve<T>(out T resolved) where T : class
		{
			object value;
			if (Provider.TryResolve(typeof(T), out value))
			{
				resolved = value as T;
				return resolved != null;
			}
			resolved = null;
			return false;
		}

		public static void RegisterType<TInterface, TType>()
			where TInterface : class
			where TType : class, TInterface
		{
			Provider.RegisterType(typeof(TInterface), typeof(TType));
		}

		public static void RegisterSingleton<TInterface>(TInterface singleton) where TInterface : class
		{
			Provider.RegisterSingleton(typeof(TInterface), singleton);
		}

		public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
		{
			Provider.RegisterSingleton(typeof(TInterface), () => constructor());
		}

		public static void ConstructAndRegisterSingleton<TInterface, TType>()
			where TInterface : class
			where TType : class, TInterface
		{
			var instance = (TInterface)Provider.IoCConstruct(typeof(TType));
			Provider.RegisterSingleton(typeof(TInterface), instance);
		}

		public static void LazyConstructAndRegisterSingleton<TInterface, TType>()
			where TInterface : class
			where TType : class, TInterface
		{
			var provider = Provider;
			provider.RegisterSingleton(typeof(TInterface), () => provider.IoCConstruct(typeof(TType)));
		}

		public static T IocConstruct<T>() where T : class
		{
			return (T)Provider.IoCConstruct(typeof(T));
		}

		public static object IocConstruct(Type type)
		{
			return Provider.IoCConstruct(type);
		}

		public static void CallbackWhenRegistered<T>(Action<T> action) where T : class
		{
			Provider.CallbackWhenRegistered(typeof(T), () => action(Resolve<T>()));
		}

		public static void Trace(string message, params object[] args)
		{
			MvxTrace.TaggedTrace(MvxTraceLevel.Diagnostic, MvxTrace.DefaultTag, message, args);
		}

		public static void Trace(MvxTraceLevel level, string message, params object[] args)
		{
			MvxTrace.TaggedTrace(level, MvxTrace.DefaultTag, message, args);
		}

		public static void Warning(string message, params object[] args)
		{
			MvxTrace.TaggedTrace(MvxTraceLevel.Warning, MvxTrace.DefaultTag, message, args);
		}

		public static void Error(string message, params object[] args)
		{
			MvxTrace.TaggedTrace(MvxTraceLevel.Error, MvxTrace.DefaultTag, message, args);
		}
	}
}
