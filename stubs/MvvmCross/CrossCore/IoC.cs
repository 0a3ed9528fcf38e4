// Stand-in for MvvmCross 3 (Cirrious) CrossCore IoC: the container behind the static Mvx class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Exceptions;

namespace Cirrious.CrossCore.IoC
{
	public interface IMvxIoCProvider
	{
		bool TryResolve(Type type, out object resolved);
		object Resolve(Type type);
		void RegisterType(Type interfaceType, Type constructType);
		void RegisterSingleton(Type interfaceType, object theObject);
		void RegisterSingleton(Type interfaceType, Func<object> theConstructor);
		object IoCConstruct(Type type);
		void CallbackWhenRegistered(Type type, Action action);
	}

	public class MvxIoCResolveException : MvxException
	{
		public MvxIoCResolveException(string messageFormat, params object[] args)
			: base(messageFormat, args)
		{
		}

		public MvxIoCResolveException(Exception innerException, string messageFormat, params object[] args)
			: base(innerException, messageFormat, args)
		{
		}
	}

	/// <summary>
	/// A plain type-to-resolver map. Singletons may be given as an object or as a factory run on first
	/// resolve; types are built by constructor injection on every resolve.
	/// </summary>
	public class MvxSimpleIoCContainer : MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
	{
		private interface IResolver
		{
			object Resolve();
		}

		private sealed class InstanceResolver : IResolver
		{
			private readonly object _instance;
			public InstanceResolver(object instance) { _instance = instance; }
			public object Resolve() { return _instance; }
		}

		private sealed class FactoryResolver : IResolver
		{
			private readonly Func<object> _factory;
			public FactoryResolver(Func<object> factory) { _factory = factory; }
			public object Resolve() { return _factory(); }
		}

		private sealed class LazySingletonResolver : IResolver
		{
			private readonly Func<object> _factory;
			private readonly Type _type;
			private object _instance;
			private bool _created;
			private bool _creating;

			public LazySingletonResolver(Type type, Func<object> factory)
			{
				_type = type;
				_factory = factory;
			}

			public object Resolve()
			{
				lock (this)
				{
					if (_created)
						return _instance;
					if (_creating)
						throw new MvxIoCResolveException("Circular dependency while creating the singleton for {0}", _type.FullName);
					_creating = true;
					try
					{
						_instance = _factory();
						_created = true;
						return _instance;
					}
					finally
					{
						_creating = false;
					}
				}
			}
		}

		private readonly object _lock = new object();
		private readonly Dictionary<Type, IResolver> _resolvers = new Dictionary<Type, IResolver>();
		private readonly Dictionary<Type, List<Action>> _waiters = new Dictionary<Type, List<Action>>();

		public static IMvxIoCProvider Initialize()
		{
			// A second Initialize disposes the current container and returns a new, empty one,
			// dropping every registration; MvvmCross instead hands back the existing instance.
			var existing = Instance as MvxSimpleIoCContainer;
			if (existing != null)
				existing.Dispose();
			return new MvxSimpleIoCContainer();
		}

		public bool TryResolve(Type type, out object resolved)
		{
			IResolver resolver;
			lock (_lock)
			{
				if (!_resolvers.TryGetValue(type, out resolver))
				{
					resolved = null;
					return false;
				}
			}
			resolved = resolver.Resolve();
			return true;
		}

		public object Resolve(Type type)
		{
			object resolved;
			if (!TryResolve(type, out resolved))
				throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
			return resolved;
		}

		public void RegisterType(Type interfaceType, Type constructType)
		{
			Register(interfaceType, new FactoryResolver(() => IoCConstruct(constructType)));
		}

		public void RegisterSingleton(Type interfaceType, object theObject)
		{
			Register(interfaceType, new InstanceResolver(theObject));
		}

		public void RegisterSingleton(Type interfaceType, Func<object> theConstructor)
		{
			Register(interfaceType, new LazySingletonResolver(interfaceType, theConstructor));
		}

		public void CallbackWhenRegistered(Type type, Action action)
		{
			lock (_lock)
			{
				if (!_resolvers.ContainsKey(type))
				{
					List<Action> list;
					if (!_waiters.TryGetValue(type, out list))
						_waiters[type] = list = new List<Action>();
					list.Add(action);
					return;
				}
			}
			action();
		}

		/// <summary>Builds the type with the greediest public constructor whose parameters all resolve.</summary>
		public object IoCConstruct(Type type)
		{
			var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
				.OrderByDescending(c => c.GetParameters().Length);
			string missing = null;
			foreach (var constructor in constructors)
			{
				var parameters = constructor.GetParameters();
				var arguments = new object[parameters.Length];
				var ok = true;
				for (var i = 0; i < parameters.Length; i++)
				{
					object value;
					if (TryResolve(parameters[i].ParameterType, out value))
						arguments[i] = value;
					else if (parameters[i].HasDefaultValue)
						arguments[i] = parameters[i].DefaultValue;
					else
					{
						missing = missing ?? parameters[i].ParameterType.FullName;
						ok = false;
						break;
					}
				}
				if (!ok)
					continue;
				try
				{
					return constructor.Invoke(arguments);
				}
				catch (TargetInvocationException e)
				{
					throw new MvxIoCResolveException(e.InnerException ?? e, "Failed to construct {0}", type.FullName);
				}
			}
			throw new MvxIoCResolveException("Failed to construct {0}: no public constructor whose parameters all resolve (missing {1})",
				type.FullName, missing ?? "a public constructor");
		}

		private void Register(Type type, IResolver resolver)
		{
			List<Action> waiting;
			lock (_lock)
			{
				_resolvers[type] = resolver;
				if (_waiters.TryGetValue(type, out waiting))
					_waiters.Remove(type);
			}
			if (waiting != null)
			{
				foreach (var action in waiting)
					action();
			}
		}
	}
}
