/*
 * Declares a colour theme loaded from JSON and read by key, either as an MvxColor or as a nullable
 * 32-bit value.
 */
using Cirrious.CrossCore.UI;

namespace Mellatra.Core.Infrastructure
{
    public interface IColorThemeProvider
    {
        void LoadColorTheme(string jsonTheme);
        int  DefaultAlphaValue { set; get; }
        MvxColor GetColor(string key);

        MvxColor this[string key] { get;  }
        uint? GetUInt32Color(string key);
    }
}
