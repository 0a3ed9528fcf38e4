// Stand-in for Mono.Android (Xamarin.Android): Java.Util (Date, Locale).
using System;
using System.Globalization;

namespace Java.Util
{
	public class Date : Java.Lang.Object
	{
		public Date()
		{
			Value = DateTime.Now;
		}

		/// <summary>The local time this date stands for.</summary>
		public DateTime Value { get; }

		public override string ToString() => Value.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);
	}

	public class Locale : Java.Lang.Object
	{
		private readonly CultureInfo culture;

		private Locale(CultureInfo culture)
		{
			this.culture = culture;
		}

		public static Locale Default => new Locale(CultureInfo.CurrentCulture);

		/// <summary>Android form: language_COUNTRY (e.g. en_US).</summary>
		public override string ToString() => culture.Name.Replace('-', '_');
	}
}
