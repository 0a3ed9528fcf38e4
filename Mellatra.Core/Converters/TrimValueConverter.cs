/*
 * Trims leading and trailing whitespace from bound text, in one direction only.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace Mellatra.Core.Converters
{
    public class TrimValueConverter  : MvxValueConverter<string, string>
        {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
           return value.Trim();
        }
    }
}
