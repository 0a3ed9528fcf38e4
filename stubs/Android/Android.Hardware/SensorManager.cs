// Stand-in for Mono.Android (Xamarin.Android): Android.Hardware (namespace the core imports; no sensors are used).
namespace Android.Hardware
{
	public class SensorManager : Java.Lang.Object
	{
	}
}
