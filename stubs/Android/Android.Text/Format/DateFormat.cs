// Stand-in for Mono.Android (Xamarin.Android): Android.Text.Format.DateFormat.
using System.Globalization;
using System.Text;

namespace Android.Text.Format
{
	public static class DateFormat
	{
		/// <summary>Formats with a Java-style pattern (yyyy, MM, dd, HH, mm, ss, ...); quoted text is kept.</summary>
		public static string Format(string inFormat, Java.Util.Date inDate)
		{
			var sb = new StringBuilder();
			bool quoted = false;
			foreach (var c in inFormat)
			{
				if (c == '\'') { quoted = !quoted; continue; }
				if (quoted || !char.IsLetter(c)) { sb.Append('\\').Append(c); continue; }
				sb.Append(c == 'a' ? 't' : c);
			}
			return inDate.Value.ToString(sb.ToString(), CultureInfo.CurrentCulture);
		}
	}
}
