// Stand-in for Mono.Android (Xamarin.Android): Android.Preferences (namespace the app imports).
namespace Android.Preferences
{
	public static class PreferenceManager
	{
	}
}
