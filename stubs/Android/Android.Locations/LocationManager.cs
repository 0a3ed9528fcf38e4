// Stand-in for Mono.Android (Xamarin.Android): Android.Locations (which location providers are on, location updates to listeners).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
	/// <summary>A fix from a provider: degrees, accuracy in meters, time in milliseconds since 1970 (UTC).</summary>
	public class Location : Java.Lang.Object
	{
		public Location(string provider)
		{
			Provider = provider;
		}

		public string Provider { get; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public float Accuracy { get; set; }
		public long Time { get; set; }

		public override string ToString() => $"Location[{Provider} {Latitude},{Longitude} acc={Accuracy}]";
	}

	public interface ILocationListener : IJavaObject
	{
		void OnLocationChanged(Location location);
	}

	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";

		internal static LocationManager Instance { get; } = new LocationManager();

		private readonly List<(string Provider, ILocationListener Listener)> listeners = new List<(string, ILocationListener)>();

		/// <summary>Location providers the host has switched on (both by default).</summary>
		public bool IsProviderEnabled(string provider) => StandInHost.LocationEnabled;

		/// <summary>
		/// The listener gets each new fix of the provider on the looper's (UI) queue. The phone moves only when the host says
		/// so, and each move is one fix: minTime and minDistance do not thin them out here.
		/// </summary>
		public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener, Looper looper)
		{
			lock (listeners)
			{
				listeners.RemoveAll(l => l.Listener == listener);
				listeners.Add((provider, listener));
			}
		}

		public void RemoveUpdates(ILocationListener listener)
		{
			lock (listeners)
				listeners.RemoveAll(l => l.Listener == listener);
		}

		/// <summary>The phone is at a new place: each listener gets a fix from its provider (a GPS fix is the finer one).</summary>
		internal void MoveTo(double latitude, double longitude)
		{
			if (!StandInHost.LocationEnabled)
				return;
			List<(string Provider, ILocationListener Listener)> targets;
			lock (listeners)
				targets = listeners.ToList();
			foreach (var target in targets)
			{
				var fix = new Location(target.Provider)
				{
					Latitude = latitude,
					Longitude = longitude,
					Accuracy = target.Provider == GpsProvider ? 5f : 30f,
					Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
				};
				UiQueue.Post(() => target.Listener.OnLocationChanged(fix));
			}
		}

		internal void Clear()
		{
			lock (listeners)
				listeners.Clear();
		}
	}
}
