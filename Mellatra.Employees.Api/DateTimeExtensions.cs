/*
 * Snaps a DateTime to the start or end of its month or day and drops fractions of a second. The
 * results are built with the DateTime constructor, so their Kind is Unspecified.
 */
using System;

namespace Mellatra
{
    public static class DateTimeExtensions
    {
        public static readonly DateTime DefaultDateTime = new DateTime(1900, 1, 1);

        public static DateTime GetBeginningOfMonth(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1, 0, 0, 0);
        }

        public static DateTime GetLastDayOfMonth(this DateTime dt)
        {
            // The end is 23:59:59.000, so a time later within that final second falls after it.
            // For February of a leap year the day is 29.
            return new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month), 23, 59, 59);
        }

        public static DateTime GetBeginningOfDay(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        }

        public static DateTime GetEndOfDay(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
        }
    }
}
