/*
 * Picks the app culture from the device's default Java locale. It applies that culture to the
 * constructing thread and sets it as the default formatting culture for new threads. Only the
 * first two characters of the locale string are used: "fr" maps to fr-CA, "pt" to pt-BR (so
 * "pt_PT" also becomes pt-BR), and every other language maps to en-US.
 */
using System.Threading;
using System.Globalization;
using Mellatra.SharedLib;

namespace Mellatra.Android
{
    public class LocaleServiceImpl : ILocaleService
    {
		public CultureInfo Current { get; private set; }

		public LocaleServiceImpl()
		{
			var lang = Java.Util.Locale.Default.ToString().Substring(0,2);
			string countryCode = "en";

			switch (lang)
			{
				case "fr":
					countryCode = "fr-CA";
					break;
				case "en":
					countryCode = "en-US";
					break;
				case "pt":
					countryCode = "pt-BR";
					break;
				default:
					countryCode = "en-US";
					break;
			}

            Current = new CultureInfo(countryCode);

            // Set the default cultureinfo to the current culture.
            Thread.CurrentThread.CurrentCulture = Current;
            Thread.CurrentThread.CurrentUICulture = Current;
            // Only the formatting culture gets a process-wide default. The UI culture is set on
            // the constructing thread alone.
            CultureInfo.DefaultThreadCurrentCulture = Current;
        }
    }
}
