/*
 * Formats a stored time for display in the device's time zone, using the
 * "Local_Full_Date_Time_Format" resource pattern.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace Mellatra.Core.Converters
{
    public class DeviceTimeZoneValueConverter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            var format = AppGlobal.Resources.GetString("Local_Full_Date_Time_Format");
            // SpecifyKind relabels the value without shifting it, so it is always read as UTC
            // whatever its Kind; for example, 14:00 shows as 09:00 on a device at UTC−5.
            value = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            value = value.ToLocalTime();

            return value.ToString(format);
        }
    }
}
