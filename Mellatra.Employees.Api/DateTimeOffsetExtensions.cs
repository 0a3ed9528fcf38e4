/*
 * Moves dates forward to working days that are not the last day of a month, and converts times
 * between offsets. RoundDate chains weekend rounding, last-day rounding and a second weekend
 * rounding, and the add helpers and RoundDateExtra all finish through it. AddDays keeps the time
 * of day and the offset, so only the calendar date changes.
 */
using System;

namespace Mellatra
{
    public static class DateTimeOffsetExtensions
    {
        /// <summary>
        ///   Creates DateTimeOffset based on DateTime with UTC flags
        /// </summary>
        /// <param name="dateTime">DateTime from which DateTimeOffset will be created</param>
        /// <returns>DateTimeOffset representing DateTime in UTC</returns>
        public static DateTimeOffset ToUtcDateTimeOffset(this DateTime dateTime)
        {
            // ToUniversalTime treats a Kind of Unspecified as local time, so only Utc input passes
            // through unshifted.
            return new DateTimeOffset(dateTime.ToUniversalTime(), TimeSpan.Zero);
        }

        public static bool IsWeekend(this DateTimeOffset dateToCheck)
        {
            // The weekday comes from the offset's own clock time, not from UTC.
            return (dateToCheck.DayOfWeek == DayOfWeek.Saturday || dateToCheck.DayOfWeek == DayOfWeek.Sunday);
        }

        public static bool IsLastDayOfMonth(this DateTimeOffset dateToCheck)
        {
            return (dateToCheck.Day == DateTime.DaysInMonth(dateToCheck.Year, dateToCheck.Month));
        }

        public static DateTimeOffset RoundWeekend(this DateTimeOffset dateToRound)
        {
            // Saturday plus 2 and Sunday plus 1 both land on Monday.
            if (dateToRound.DayOfWeek == DayOfWeek.Saturday)
                return dateToRound.AddDays(2);
            if(dateToRound.DayOfWeek == DayOfWeek.Sunday)
                return dateToRound.AddDays(1);
            return dateToRound;
        }

        public static DateTimeOffset RoundLastDayOfMonth(this DateTimeOffset dateToRound)
        {
            // The day after the last day of a month is the 1st of the next month, which can fall
            // on a weekend.
            if (dateToRound.IsLastDayOfMonth())
                return dateToRound.AddDays(1);
            return dateToRound;
        }

        /// <summary>
        /// Rounds a date. Guarantees that the returned day is a work day (Mon-Fri) and is not the last day of a month.
        /// </summary>
        /// <returns>Date moved forward in time to a preferred date</returns>
        public static DateTimeOffset RoundDate(this DateTimeOffset dateToRound)
        {
            // The second weekend pass handles a month-end that rolled onto a weekend. For example,
            // a Friday on the 31st stays put on the first pass, becomes Saturday the 1st on the
            // month-end pass and ends on Monday the 3rd.
            return dateToRound.RoundWeekend().RoundLastDayOfMonth().RoundWeekend();
        }

        public static DateRoundingResult RoundDateExtra(this DateTimeOffset dateToRound)
        {
            DateTimeOffset roundedDate = dateToRound.RoundDate();

            return new DateRoundingResult
            {
                RoundedDate = roundedDate,
                DaysAdded = (int) (roundedDate - dateToRound).Days,
                IsMonthOverflow = (roundedDate.Month != dateToRound.Month)
            };
        }

        public static DateTimeOffset AddDaysRounded(this DateTimeOffset dateToRound, int daysToAdd)
        {
            // The days are added as calendar days before rounding, so a negative count moves back
            // and rounding then only pushes the date forward.
            DateTimeOffset returnDate = dateToRound.AddDays(daysToAdd);
            return returnDate.RoundDate();
        }

        public static DateTimeOffset AddWorkingDaysRounded(this DateTimeOffset dateToRound, int daysToAdd)
        {
            DateTimeOffset returnDate = dateToRound;
            // Each step moves one day and skips over a weekend: Friday plus one step gives Monday.
            // A zero or negative count skips the loop and only rounds.
            for (int i = 0; i < daysToAdd; i++)
            {
                returnDate = returnDate.AddDays(1).RoundWeekend();
            }
            // The final rounding can add one more day when the loop ends on the last day of a
            // month.
            return returnDate.RoundDate();
        }

        [Obsolete("We shouldn't need to use this anywhere")]
        public static DateTimeOffset NormalizeToTimeZone(this DateTimeOffset dateTimeOffset, TimeZoneInfo timeZoneInfo)
        {
            if (timeZoneInfo == null)
                throw new ArgumentNullException("timeZoneInfo");

            // The clock reading is kept and only the offset is replaced, so the instant moves
            // unless the zone's offset already matches.
            DateTimeOffset changedOffset = new DateTimeOffset(dateTimeOffset.DateTime, timeZoneInfo.GetUtcOffset(dateTimeOffset.DateTime));
            return changedOffset;
        }

        /// <summary>
        /// [DEPRECATED] Use TimeZoneUtils.OffsetToIanaTimeZone instead
        /// </summary>
        [Obsolete("Use TimeZoneUtils.OffsetToIanaTimeZone instead")]
        public static DateTimeOffset OffsetToTimeZone(this DateTimeOffset dateTimeOffset, TimeZoneInfo timeZoneInfo)
        {
            if (timeZoneInfo == null)
                throw new ArgumentNullException("timeZoneInfo");

                // Unlike NormalizeToTimeZone, this keeps the instant and changes only the clock
                // reading and the offset.
                var utcInput = dateTimeOffset.ToUniversalTime();

            // we call ToUniversalTime first so it becomes a Kind=UTC and Offset = 0 DateTimeOffset (see docs on ConvertTime)
            return TimeZoneInfo.ConvertTime(utcInput, timeZoneInfo);
        }
    }

    

    /// <summary>
    /// Result of RoundDateExtra: the rounded date, the whole days it moved and whether it left the
    /// original month.
    /// </summary>
    public class DateRoundingResult
    {
        public DateTimeOffset RoundedDate { get; set; }
        public int DaysAdded { get; set; }
        public bool IsMonthOverflow { get; set; }
    }
}
