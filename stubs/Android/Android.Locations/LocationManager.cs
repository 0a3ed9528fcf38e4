// Stand-in for Mono.Android (Xamarin.Android): Android.Locations.LocationManager (which location providers are on).
using Android.Runtime;

namespace Android.Locations
{
	public class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";

		internal static LocationManager Instance { get; } = new LocationManager();

		/// <summary>Location providers the host has switched on (both by default).</summary>
		public bool IsProviderEnabled(string provider) => StandInHost.LocationEnabled;
	}
}
