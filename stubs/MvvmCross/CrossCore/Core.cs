// Stand-in for MvvmCross 3 (Cirrious) CrossCore.Core: process-wide singletons and main-thread dispatch.
using System;

namespace Cirrious.CrossCore.Core
{
	/// <summary>Base of the process-wide singletons.</summary>
	public abstract class MvxSingleton : IDisposable
	{
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool isDisposing)
		{
		}
	}

	public abstract class MvxSingleton<TInterface> : MvxSingleton
		where TInterface : class
	{
		public static TInterface Instance { get; private set; }

		protected MvxSingleton()
		{
			// MvvmCross throws MvxException when a second instance is made; this stub throws
			// InvalidOperationException, so a handler that catches MvxException will not see it.
			if (Instance != null)
				throw new InvalidOperationException("You cannot create more than one instance of MvxSingleton<" + typeof(TInterface).Name + ">");
			Instance = this as TInterface;
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && ReferenceEquals(Instance, this))
				Instance = null;
			base.Dispose(isDisposing);
		}
	}

	public interface IMvxMainThreadDispatcher
	{
		bool RequestMainThreadAction(Action action);
	}

	/// <summary>Runs actions through the registered main-thread dispatcher, or inline when there is none.</summary>
	public abstract class MvxMainThreadDispatchingObject
	{
		protected void InvokeOnMainThread(Action action)
		{
			InvokeOnMainThreadStatic(action);
		}

		internal static IMvxMainThreadDispatcher FindDispatcher()
		{
			IMvxMainThreadDispatcher dispatcher;
			if (Mvx.TryResolve(out dispatcher))
				return dispatcher;
			Cirrious.MvvmCross.Views.IMvxViewDispatcher viewDispatcher;
			if (Mvx.TryResolve(out viewDispatcher))
				return viewDispatcher;
			return null;
		}

		internal static void InvokeOnMainThreadStatic(Action action)
		{
			var dispatcher = FindDispatcher();
			if (dispatcher == null)
				action();
			else
				dispatcher.RequestMainThreadAction(action);
		}
	}
}
