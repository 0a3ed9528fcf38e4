/*
 * Bridges a nullable int and a plain int by using -1 for null: null becomes -1, and -1 converts
 * back to null.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace Mellatra.Core.Converters
{
    public class NullIntegerValueConverter : MvxValueConverter<int?, int>
    {
        protected override int Convert(int? value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.HasValue ? value.Value : -1;
        }

        protected override int? ConvertBack(int value, Type targetType, object parameter, CultureInfo culture)
        {
            // A real value of -1 therefore cannot survive a round trip, because it comes back as
            // null.
            return value == -1 ? null : (int?) value; 
        }
    }
}
