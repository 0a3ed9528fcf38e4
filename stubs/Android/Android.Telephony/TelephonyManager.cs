// Stand-in for Mono.Android (Xamarin.Android): Android.Telephony (namespace the app imports; the phone has no SIM).
namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
	}
}
