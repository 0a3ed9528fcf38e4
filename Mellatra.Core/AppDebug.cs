/*
 * Times a function or action with a Stopwatch and logs the elapsed milliseconds at Verbose level;
 * EnableOfflineMode makes AppGlobal.IsOnline report false.
 */
using System;
using System.Diagnostics;
using Serilog;

namespace Mellatra.Core
{
	public static class AppDebug
	{
		public static bool EnableOfflineMode { get; set; }

		public static T PerfProfile<T>(string name, Func<T> func) {
			T item = default (T);
			Stopwatch sw = new Stopwatch ();
			// The finally block logs the time even when the call throws; the exception then
			// propagates.
			try {
				sw.Start ();
				item = func.Invoke ();
			} finally {
				sw.Stop ();
				Log.Verbose ("[{1} ms] - {0}", name, sw.ElapsedMilliseconds);
			}
			return item;
		}

		public static void PerfProfile(string name, Action action) {
			Stopwatch sw = new Stopwatch ();
			try {
				sw.Start ();
				action.Invoke ();
			} finally {
				sw.Stop ();
				Log.Verbose ("{0} executed in {1} ms", name, sw.ElapsedMilliseconds);
			}
		}
	}
}
