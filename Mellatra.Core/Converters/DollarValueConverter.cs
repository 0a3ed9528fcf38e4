/*
 * Converts both ways between a double and money text with two decimals, using the current culture
 * in each direction.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace Mellatra.Core.Converters
{
    public class DollarValueConverter: MvxValueConverter<double, string>
        {
        
        private const string DefaultStringDoubleFormat = "{0:f2}";

        protected override string Convert(double value, Type targetType, object parameter, CultureInfo culture)
        {
      
            // {0:f2} rounds to two places with no grouping separators, so 1234.567 becomes
            // "1234.57", or "1234,57" under a culture that uses a comma for decimals.
            return String.Format(CultureInfo.CurrentCulture, DefaultStringDoubleFormat, value);
            
        }

        protected override double ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (String.IsNullOrWhiteSpace(value)) value = "0";
            var result = Math.Round(System.Convert.ToDouble(value, CultureInfo.CurrentCulture), 2);
            return result;
        }
    }
}
