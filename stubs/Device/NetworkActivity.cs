// Stand-in for the phone (the Android host): the app's HTTP requests in flight, so that a screen waits for the answer it asked for.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Mellatra.Device
{
	/// <summary>
	/// Counts the app's HTTP requests (HttpClient and WebClient both report to the runtime's HTTP diagnostics) and
	/// counts the app as busy while one is in flight and for a short while after an answer comes, while the app reads it.
	/// </summary>
	internal sealed class NetworkActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
	{
		private static readonly TimeSpan AfterAnswer = TimeSpan.FromMilliseconds(500);

		private int inFlight;
		private long lastAnswer;

		public bool IsBusy => Volatile.Read(ref inFlight) > 0 || Stopwatch.GetElapsedTime(Interlocked.Read(ref lastAnswer)) < AfterAnswer;

		public static NetworkActivity Watch()
		{
			var activity = new NetworkActivity();
			DiagnosticListener.AllListeners.Subscribe(activity);
			return activity;
		}

		public void OnNext(DiagnosticListener listener)
		{
			if (listener.Name == "HttpHandlerDiagnosticListener")
				listener.Subscribe(this, (name, request, context) => name.StartsWith("System.Net.Http.HttpRequestOut"));
		}

		public void OnNext(KeyValuePair<string, object> e)
		{
			if (e.Key == "System.Net.Http.HttpRequestOut.Start")
				Interlocked.Increment(ref inFlight);
			else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
			{
				Interlocked.Exchange(ref lastAnswer, Stopwatch.GetTimestamp());
				Interlocked.Decrement(ref inFlight);
			}
		}

		public void OnError(Exception error)
		{
		}

		public void OnCompleted()
		{
		}
	}
}
