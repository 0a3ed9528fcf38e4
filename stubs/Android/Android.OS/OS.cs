// Stand-in for Mono.Android (Xamarin.Android): Android.OS (Looper, Handler, Bundle, Build, Environment, AsyncTask, Process).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;

namespace Android.OS
{
	/// <summary>Only the main looper exists: it is the UI queue the host pumps.</summary>
	public sealed class Looper : Java.Lang.Object
	{
		private Looper()
		{
		}

		public static Looper MainLooper { get; } = new Looper();

		public static Looper MyLooper() => UiQueue.IsUiThread ? MainLooper : null;
	}

	public sealed class Message : Java.Lang.Object
	{
		public int What { get; set; }
	}

	/// <summary>Posts work and messages to the UI queue.</summary>
	public class Handler : Java.Lang.Object
	{
		/// <summary>
		/// This stub does no thread check, and every handler posts to the one UI queue; Android
		/// throws a RuntimeException when a handler is created on a thread without a prepared
		/// Looper.
		/// </summary>
		public Handler()
		{
		}

		public Handler(Looper looper)
		{
		}

		public virtual void HandleMessage(Message msg)
		{
		}

		public bool Post(Action action)
		{
			UiQueue.Post(action, TimeSpan.Zero, this);
			return true;
		}

		public bool SendEmptyMessageDelayed(int what, long delayMillis)
		{
			var msg = new Message { What = what };
			UiQueue.Post(() => HandleMessage(msg), TimeSpan.FromMilliseconds(delayMillis), this, what);
			return true;
		}

		public void RemoveMessages(int what)
		{
			// A what of 0 is skipped here, so messages sent with what 0 are never removed; Android
			// removes those too.
			if (what != 0)
				UiQueue.Remove(this, what);
		}
	}

	public interface IParcelable : IJavaObject
	{
	}

	public interface IBinder : IJavaObject
	{
	}

	public class Binder : Java.Lang.Object, IBinder
	{
	}

	/// <summary>A string-keyed map of typed values.</summary>
	public class Bundle : Java.Lang.Object, IParcelable
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Bundle()
		{
		}

		public Bundle(Bundle other)
		{
			if (other != null)
				PutAll(other);
		}

		public bool IsEmpty => values.Count == 0;

		public ICollection<string> KeySet() => values.Keys.ToList();

		public bool ContainsKey(string key) => key != null && values.ContainsKey(key);

		public void Remove(string key)
		{
			if (key != null)
				values.Remove(key);
		}

		public void PutAll(Bundle other)
		{
			foreach (var kv in other.values)
				values[kv.Key] = kv.Value;
		}

		/// <summary>The raw value stored under a key.</summary>
		public Java.Lang.Object Get(string key) => Java.Lang.Object.Wrap(GetValue(key));

		internal object GetValue(string key) => key != null && values.TryGetValue(key, out var v) ? v : null;

		internal void PutValue(string key, object value) => values[key] = value;

		private T Typed<T>(string key, T defaultValue) => GetValue(key) is T t ? t : defaultValue;

		public void PutString(string key, string value) => values[key] = value;
		public string GetString(string key) => Typed<string>(key, null);

		public void PutInt(string key, int value) => values[key] = value;
		public int GetInt(string key) => Typed(key, 0);

		public string[] GetStringArray(string key) => Typed<string[]>(key, null);

		public void PutParcelable(string key, IParcelable value) => values[key] = value;
		public IParcelable GetParcelable(string key) => Typed<IParcelable>(key, null);

		public override string ToString() => "Bundle[" + string.Join(", ", values.Select(kv => kv.Key + "=" + kv.Value)) + "]";
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		LollipopMr1 = 22,
		M = 23,
		N = 24,
		NMr1 = 25,
		O = 26,
		OMr1 = 27,
		P = 28,
		Q = 29,
		R = 30,
		S = 31,
		SV2 = 32,
		Tiramisu = 33,
		UpsideDownCake = 34,
	}

	/// <summary>The stand-in phone: Android 13 (API 33).</summary>
	public static class Build
	{
		public static string Manufacturer => "Mellatra";
		public static string Model => "Phone stand-in";

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
			public static string Release => "13";
		}
	}

	/// <summary>Shared storage folders, under the app's data folder.</summary>
	public static class Environment
	{
		public static string DirectoryPictures => "Pictures";

		public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(StandInHost.DataDir, "sdcard", type ?? string.Empty));
	}

	public static class Process
	{
		public static int MyPid() => System.Environment.ProcessId;

		/// <summary>Killing the app's own process ends the app: all activities are finished.</summary>
		public static void KillProcess(int pid)
		{
			if (pid == MyPid())
				StandInHost.KillApp();
		}
	}

	/// <summary>Runs DoInBackground on a worker thread, then OnPostExecute on the UI queue.</summary>
	public abstract class AsyncTask : Java.Lang.Object
	{
		protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);

		public AsyncTask Execute(params Java.Lang.Object[] @params)
		{
			// Unlike Android, this stub does not throw IllegalStateException on a second Execute,
			// and it has no OnPreExecute. An exception from DoInBackground is dropped here,
			// because the continuation runs only on success; on Android it crashes the app.
			Task.Run(() => DoInBackground(@params))
				.ContinueWith(t => UiQueue.Post(() => OnPostExecute(t.Result)), TaskContinuationOptions.OnlyOnRanToCompletion);
			return this;
		}

		protected virtual void OnPostExecute(Java.Lang.Object result)
		{
		}
	}
}
