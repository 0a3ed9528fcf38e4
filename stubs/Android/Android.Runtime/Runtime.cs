// Stand-in for Mono.Android (Xamarin.Android): Android.Runtime (handles, attributes, environment hooks).
using System;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
		DoNotRegister = 16,
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	/// <summary>Resource ids are fixed in the stand-in, so there is nothing to update.</summary>
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }

		public bool Handled { get; set; }
	}

	public static class AndroidEnvironment
	{
		/// <summary>Raised for an exception that escaped a UI-queue item (the app would crash on a phone).</summary>
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		internal static bool Raise(Exception exception)
		{
			var args = new RaiseThrowableEventArgs(exception);
			var handler = UnhandledExceptionRaiser;
			if (handler == null)
				return false;
			try
			{
				handler(null, args);
			}
			catch (Exception)
			{
			}
			return args.Handled;
		}

		internal static void ClearHandlers()
		{
			UnhandledExceptionRaiser = null;
		}
	}
}
