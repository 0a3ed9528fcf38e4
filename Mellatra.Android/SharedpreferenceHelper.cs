/*
 * Reads and writes a small set of values (an email verification timer and an SSO feature flag) in
 * one private SharedPreferences file. Missing keys read as 0 and false, and each write commits
 * before returning.
 */
using Android.App;
using Android.Content;

namespace Mellatra.Android
{
	static public class SharedpreferenceHelper
	{
		private static ISharedPreferences Preference()
		{
			return Application.Context.GetSharedPreferences("AA_ANYWHERE", FileCreationMode.Private);
		}

		public static long GetEmailVerificationTimer()
		{
			return Preference().GetLong("com.angusanywhere.esi.email.verification.timer", 0);
		}

		public static void StoreEmailVerificationReminder(long time)
		{
			var editor = Preference().Edit();
			editor.PutLong("com.angusanywhere.esi.email.verification.timer", time);
			editor.Commit();
		}

		public static void ClearSSOVerificationFlag()
		{
			var editor = Preference().Edit();
			// Writes 0 to the same timer key that StoreEmailVerificationReminder uses.
			editor.PutLong("com.angusanywhere.esi.email.verification.timer", 0);
			editor.Commit();
		}

		public static bool GetSSOFeatureFlag()
		{
			return Preference().GetBoolean("com.angusanywhere.esi.sso.feature.flag", false);
		}

		public static void StoreSSOFeatureFlag(bool flag)
		{
			var editor = Preference().Edit();
			editor.PutBoolean("com.angusanywhere.esi.sso.feature.flag", flag);
			editor.Commit();
		}
	}
}
