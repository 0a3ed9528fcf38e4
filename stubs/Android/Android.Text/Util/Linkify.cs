// Stand-in for Mono.Android (Xamarin.Android): Android.Text.Util.Linkify (marks the links in a text; a tap opens the first).
using System;
using System.Linq;
using System.Text.RegularExpressions;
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
		private static readonly Regex Email = new Regex(@"[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}");
		private static readonly Regex Web = new Regex(@"(https?://|www\.)[^\s]+", RegexOptions.IgnoreCase);
		private static readonly Regex Phone = new Regex(@"\+?(\([0-9]+\)[\- .]*)?[0-9][0-9\- .]*[0-9]");

		public static bool AddLinks(TextView text, MatchOptions mask)
		{
			text.LinkifyMask = mask;
			return true;
		}

		/// <summary>The URL of the first link in the text (mailto:, tel: or http:), or null: what a tap on it opens.</summary>
		internal static string FirstLink(string text, MatchOptions mask)
		{
			if (string.IsNullOrEmpty(text) || mask == 0)
				return null;
			var found = new[]
			{
				(mask & MatchOptions.EmailAddresses) != 0 ? Email.Match(text) : Match.Empty,
				(mask & MatchOptions.WebUrls) != 0 ? Web.Match(text) : Match.Empty,
				(mask & MatchOptions.PhoneNumbers) != 0 ? PhoneMatch(text) : Match.Empty
			};
			var first = found.Where(m => m.Success).OrderBy(m => m.Index).FirstOrDefault();
			if (first == null)
				return null;
			if (first == found[0])
				return "mailto:" + first.Value;
			if (first == found[1])
				return first.Value.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + first.Value : first.Value;
			return "tel:" + new string(first.Value.Where(c => char.IsDigit(c) || c == '+').ToArray());
		}

		/// <summary>A phone number has at least 5 digits and is not part of an e-mail address.</summary>
		private static Match PhoneMatch(string text)
		{
			for (var m = Phone.Match(text); m.Success; m = m.NextMatch())
			{
				bool inEmail = Email.Matches(text).Cast<Match>().Any(e => m.Index >= e.Index && m.Index < e.Index + e.Length);
				if (!inEmail && m.Value.Count(char.IsDigit) >= 5)
					return m;
			}
			return Match.Empty;
		}
	}
}
