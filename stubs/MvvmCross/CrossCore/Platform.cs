// Stand-in for MvvmCross 3 (Cirrious) CrossCore.Platform: trace levels, the trace sink and bootstrap actions.
using System;
using System.Diagnostics;

namespace Cirrious.CrossCore.Platform
{
	public enum MvxTraceLevel
	{
		Diagnostic,
		Warning,
		Error
	}

	public interface IMvxTrace
	{
		void Trace(MvxTraceLevel level, string tag, string message);
	}

	/// <summary>A step the platform setup runs at start-up (every such type in the app's assemblies).</summary>
	public interface IMvxBootstrapAction
	{
		void Run();
	}

	/// <summary>Writes through the registered IMvxTrace, or to the debug output when none is registered.</summary>
	public static class MvxTrace
	{
		public const string DefaultTag = "mvx";

		public static void Trace(string message, params object[] args)
		{
			TaggedTrace(MvxTraceLevel.Diagnostic, DefaultTag, message, args);
		}

		public static void Warning(string message, params object[] args)
		{
			TaggedTrace(MvxTraceLevel.Warning, DefaultTag, message, args);
		}

		public static void Error(string message, params object[] args)
		{
			TaggedTrace(MvxTraceLevel.Error, DefaultTag, message, args);
		}

		public static void TaggedTrace(MvxTraceLevel level, string tag, string message, params object[] args)
		{
			var text = Format(message, args);
			IMvxTrace trace;
			if (Mvx.TryResolve(out trace))
				trace.Trace(level, tag, text);
			else
				Debug.WriteLine(tag + ":" + level + ":" + text);
		}

		internal static string Format(string message, object[] args)
		{
			if (message == null)
				return string.Empty;
			if (args == null || args.Length == 0)
				return message;
			try
			{
				return string.Format(message, args);
			}
			catch (FormatException)
			{
				return message + " [" + string.Join(", ", args) + "]";
			}
		}
	}
}
