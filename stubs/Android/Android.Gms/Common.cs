// Stand-in for Xamarin.GooglePlayServices.Base: Android.Gms.Common (Play services are always available on the stand-in phone).
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
	public class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		/// <summary>
		/// Always Success here, unlike the real check.
		/// </summary>
		public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

		public Task MakeGooglePlayServicesAvailable(Activity activity) => Task.CompletedTask;
	}
}
