// Stand-in for Mono.Android (Xamarin.Android): Android.Text.Util.Linkify (records that links were asked for).
using System;
using Android.Widget;

namespace Android.Text.Util
{
	[Flags]
	public enum MatchOptions
	{
		WebUrls = 1,
		EmailAddresses = 2,
		PhoneNumbers = 4,
		MapAddresses = 8,
		All = 15,
	}

	public static class Linkify
	{
		public static bool AddLinks(TextView text, MatchOptions mask)
		{
			text.LinkifyMask = mask;
			return true;
		}
	}
}
