// Stand-in for Mono.Android (Xamarin.Android): Android.Preferences.PreferenceManager (the app's default preferences file).
using Android.Content;

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
			context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
	}
}
