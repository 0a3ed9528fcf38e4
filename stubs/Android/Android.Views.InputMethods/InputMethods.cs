// Stand-in for Mono.Android (Xamarin.Android): Android.Views.InputMethods (the soft keyboard's state).
using System;
using Android.OS;

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
		Previous = 7,
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2,
	}

	/// <summary>Keeps whether the soft keyboard is shown.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		internal static InputMethodManager Instance { get; } = new InputMethodManager();

		public bool IsSoftInputShown { get; private set; }

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			IsSoftInputShown = true;
			return true;
		}

		/// <summary>
		/// Token and flags are ignored, so ImplicitOnly hides even a keyboard that was shown
		/// explicitly, unlike Android.
		/// </summary>
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			bool was = IsSoftInputShown;
			IsSoftInputShown = false;
			return was;
		}
	}
}
