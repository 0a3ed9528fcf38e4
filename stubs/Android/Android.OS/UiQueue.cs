// Stand-in for Mono.Android (Xamarin.Android): the main (UI) thread's message queue, pumped by the host.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
	/// <summary>
	/// The one UI queue. Items run on the host thread that started the app, in due-time order, then in
	/// the order they were posted. Time is a clock the host can move forward (<see cref="Advance"/>).
	/// </summary>
	internal static class UiQueue
	{
		private sealed class Item
		{
			public long Seq;
			public TimeSpan Due;
			public Action Action;
			public object Owner;
			public int What;
		}

		private static readonly object gate = new object();
		private static readonly List<Item> items = new List<Item>();
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static readonly AutoResetEvent signal = new AutoResetEvent(false);
		private static TimeSpan offset;
		private static long seq;
		private static int pendingOperations;

		public static Thread UiThread { get; set; }

		public static bool IsUiThread => UiThread == null || Thread.CurrentThread == UiThread;

		/// <summary>Async-void methods started on the UI thread that have not finished yet.</summary>
		public static int PendingOperations => Volatile.Read(ref pendingOperations);

		public static void OperationStarted() => Interlocked.Increment(ref pendingOperations);

		public static void OperationCompleted()
		{
			Interlocked.Decrement(ref pendingOperations);
			signal.Set();
		}

		public static void Post(Action action, TimeSpan delay = default, object owner = null, int what = 0)
		{
			if (action == null)
				return;
			lock (gate)
			{
				items.Add(new Item { Seq = ++seq, Due = clock.Elapsed + offset + (delay < TimeSpan.Zero ? TimeSpan.Zero : delay), Action = action, Owner = owner, What = what });
			}
			signal.Set();
		}

		public static void Remove(object owner, int? what = null, Action action = null)
		{
			lock (gate)
			{
				items.RemoveAll(i => (owner == null || ReferenceEquals(i.Owner, owner)) && (what == null || i.What == what) && (action == null || i.Action == action));
			}
		}

		public static void Clear()
		{
			lock (gate)
			{
				items.Clear();
				offset = TimeSpan.Zero;
				clock.Restart();
			}
			Interlocked.Exchange(ref pendingOperations, 0);
		}

		/// <summary>Moves the clock forward, so delayed items fall due sooner.</summary>
		public static void Advance(TimeSpan by)
		{
			if (by <= TimeSpan.Zero)
				return;
			lock (gate)
				offset += by;
			signal.Set();
		}

		/// <summary>Time until the next delayed item falls due, or null when none is queued.</summary>
		public static TimeSpan? NextDueIn()
		{
			lock (gate)
			{
				if (items.Count == 0)
					return null;
				var now = clock.Elapsed + offset;
				var min = TimeSpan.MaxValue;
				foreach (var i in items)
					if (i.Due < min)
						min = i.Due;
				return min <= now ? TimeSpan.Zero : min - now;
			}
		}

		/// <summary>Runs the first item that is due. Returns false when none is due.</summary>
		public static bool RunOne()
		{
			Item next = null;
			lock (gate)
			{
				var now = clock.Elapsed + offset;
				foreach (var i in items)
				{
					if (i.Due > now)
						continue;
					if (next == null || i.Due < next.Due || (i.Due == next.Due && i.Seq < next.Seq))
						next = i;
				}
				if (next != null)
					items.Remove(next);
			}
			if (next == null)
				return false;
			Run(next.Action);
			return true;
		}

		/// <summary>Runs an action as the UI thread runs a message: an escaping exception is recorded as a crash.</summary>
		public static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				Android.Runtime.StandInHost.ReportCrash(ex);
			}
		}

		public static bool Wait(TimeSpan timeout)
		{
			if (timeout < TimeSpan.Zero)
				timeout = TimeSpan.Zero;
			return signal.WaitOne(timeout);
		}
	}

	/// <summary>Posts continuations (await, ContinueWith on the UI scheduler) to the UI queue.</summary>
	internal sealed class UiSynchronizationContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state)
		{
			UiQueue.Post(() => d(state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (UiQueue.IsUiThread)
			{
				d(state);
				return;
			}
			using (var done = new ManualResetEventSlim(false))
			{
				Exception error = null;
				UiQueue.Post(() =>
				{
					try { d(state); }
					catch (Exception ex) { error = ex; }
					finally { done.Set(); }
				});
				done.Wait();
				if (error != null)
					throw new InvalidOperationException("UI-thread callback failed", error);
			}
		}

		public override void OperationStarted() => UiQueue.OperationStarted();

		public override void OperationCompleted() => UiQueue.OperationCompleted();

		public override SynchronizationContext CreateCopy() => this;
	}
}
