/*
 * Maps a DateTime to a visibility flag that is true only for dates strictly after 1 January 1900,
 * so both default(DateTime) and that exact midnight give false.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace Mellatra.Core.Converters
{
    public class DateTimeVisibilityValueConverter : MvxValueConverter<DateTime, bool>
    {
        protected override bool Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            return value > new DateTime(1900,1,1);
        }
    }
}
