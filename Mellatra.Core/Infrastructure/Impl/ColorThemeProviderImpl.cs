/*
 * Keeps a dictionary from colour keys to hex strings, starting from built-in defaults that a JSON
 * theme overwrites key by key. Lookups turn the hex string into a 32-bit ARGB value, adding
 * DefaultAlphaValue when the string has only six digits, and GetColor splits that value into an
 * MvxColor.
 */
using System;
using System.Collections.Generic;
using Cirrious.CrossCore.UI;
using Newtonsoft.Json;

namespace Mellatra.Core.Infrastructure.Impl
{
    /// <summary>
    /// Named colours of the app. A theme given as JSON ({"key": "#rrggbb", ...}) replaces the defaults key by key.
    /// </summary>
    public class ColorThemeProviderImpl : IColorThemeProvider
    {
        /// <summary>
        /// Keys ignore case, so a theme key differing only in case replaces the default instead of
        /// adding a second entry.
        /// </summary>
        private readonly IDictionary<string, string> colors = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "app.menu-selection", ColourConstants.TrBlueColour },
            { "pi.menu-selection", ColourConstants.Pi1OrangeColour },
            { "pi.req-correction", ColourConstants.Pi2RedColour },
            { "pi.inspection-result", ColourConstants.Pi4BlueColour },
            { "pi.tasks-completed", ColourConstants.Pi3GreenColour },
            { "pi.start-insp", ColourConstants.Pi1OrangeColour },
            { "pi.status-unstarted", ColourConstants.Pi6GrayColour },
            { "pi.status-started", ColourConstants.Pi1OrangeColour },
            { "pi.status-unstarted-bg", ColourConstants.Pi9GrayColour },
            { "pi.status-started-bg", ColourConstants.Pi8GrayColour },
            { "pi.status-finished-bg", ColourConstants.Pi7GrayColour },
            { "pi.correction-required", ColourConstants.Pi2RedColour },
            { "pi.correction-not-required", ColourConstants.Pi3GreenColour },
            { "pi.correction-required-bg", ColourConstants.Pi8GrayColour },
            { "pi.correction-not-required-bg", ColourConstants.Pi9GrayColour },
        };

        public ColorThemeProviderImpl()
        {
            DefaultAlphaValue = 255;
        }

        public int DefaultAlphaValue { get; set; }

        public void LoadColorTheme(string jsonTheme)
        {
            // Keys missing from the theme keep their current colour; unknown keys are added.
            var theme = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonTheme);
            foreach (var entry in theme)
            {
                colors[entry.Key] = entry.Value;
            }
        }

        public MvxColor this[string key]
        {
            get { return GetColor(key); }
        }

        public MvxColor GetColor(string key)
        {
            var argb = GetUInt32Color(key);
            if (argb == null)
                return null;
            var value = argb.Value;
            // Splits ARGB into red, green, blue and alpha: 0xFF336699 gives 0x33, 0x66, 0x99 and
            // alpha 0xFF.
            return new MvxColor((int)((value >> 16) & 0xFF), (int)((value >> 8) & 0xFF), (int)(value & 0xFF), (int)(value >> 24));
        }

        public uint? GetUInt32Color(string key)
        {
            string hex;
            if (key == null || !colors.TryGetValue(key, out hex))
                return null;
            // Only the string's digit count decides below whether the default alpha is added,
            // whatever this conversion returns.
            var value = hex.UInt32ColorFromHexString();
            // six hex digits carry no alpha: use the default one
            var digits = hex.TrimStart('#');
            // Both a leading # and a 0x prefix are ignored when counting digits, so "#336699" and
            // "0x336699" both count six.
            if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                digits = digits.Substring(2);
            if (digits.Length == 6)
                value |= (uint)(DefaultAlphaValue & 0xFF) << 24;
            return value;
        }
    }
}
