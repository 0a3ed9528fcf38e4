/*
 * Holds a count in a time unit and compares, hashes and adds durations by their length in whole
 * seconds. Month and Year lengths come from the month or year of a reference point, which defaults
 * to the current UTC time, so the same value can mean different seconds on different days. ToUnit
 * converts by integer division and drops remainders. Duration and Unit are settable, so changing
 * them changes equality and the hash.
 */
using System;

namespace Mellatra.Model
{
    public class TimeDuration : IComparable, IComparable<TimeDuration>
    {
        /// <summary>
        /// This leaves Duration at 0 and Unit at its default value.
        /// </summary>
        protected TimeDuration()
        {
        }

        public TimeDuration(int duration, TimeUnit unit)
        {
            Duration = duration;
            Unit = unit;
        }

        public TimeDuration FromDuration(int duration)
        {
            return new TimeDuration(duration, Unit);
        }

        /// <summary>
        /// This relabels the count without converting it: 2 Hours becomes 2 Minutes. ToUnit
        /// converts instead.
        /// </summary>
        public TimeDuration AsUnit(TimeUnit unit)
        {
            return new TimeDuration(Duration, unit);
        }

        public TimeSpan ToTimeSpan()
        {
            // TotalSeconds always uses the current month and year for Month and Year units.
            return TimeSpan.FromSeconds(TotalSeconds);
        }

        public TimeDuration ToUnit(TimeUnit unit, DateTimeOffset? referencePoint = null)
        {
            // The same instance is returned, not a copy.
            if (unit == Unit)
                return this;

            var utcNow = referencePoint ?? DateTimeOffset.UtcNow;
            // Both the source length and the target division use the same reference point, so
            // Month and Year round-trip within that month or year.
            var seconds = ToSeconds(utcNow);

            int value;
            switch (unit)
            {
                case TimeUnit.Second:
                    value = seconds;
                    break;
                case TimeUnit.Minute:
                    value = seconds/60;
                    break;
                case TimeUnit.Hour:
                    value = seconds/3600;
                    break;
                case TimeUnit.Day:
                    value = seconds/86400;
                    break;
                case TimeUnit.Week:
                    value = seconds/604800;
                    break;
                case TimeUnit.Month:
                    // In a 30-day month one month is 2,592,000 seconds, so 3,000,000 seconds gives
                    // 1 and the remainder is dropped.
                    value = seconds/(DateTime.DaysInMonth(utcNow.Year, utcNow.Month)*86400);
                    break;
                case TimeUnit.Year:
                    // A year is 365 or 366 days depending on whether the reference year is a leap
                    // year.
                    value = seconds/((DateTime.IsLeapYear(utcNow.Year) ? 366 : 365)*86400);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("unit");
            }
            return new TimeDuration(value, unit);
        }

        public int Duration { get; set; }
        public TimeUnit Unit { get; set; }

        public int TotalSeconds { get { return ToSeconds(); }}

        /// <summary>
        /// Sums in seconds and converts to whichever of the two units has the lower TimeUnit value,
        /// truncating the result. If that unit is Hour, 1 Hour plus 30 Minutes gives 1 Hour.
        /// </summary>
        public TimeDuration Add(TimeDuration a)
        {
            // this is the easiest way to avoid dealing with all the units... lazy I know
            var zeroBasedSum = new TimeDuration(TotalSeconds + a.TotalSeconds, TimeUnit.Second);

            // return units as the unit of the least precise unit enum
            return zeroBasedSum.ToUnit(Unit < a.Unit ? Unit : a.Unit);
        }

        public override string ToString()
        {
            // The unit is pluralized unless Duration is exactly 1, giving "1 Day", "3 Days" and "0
            // Days".
            return string.Format("{0} {1}{2}", Duration, Enum.GetName(typeof(TimeUnit), Unit),
                Duration == 1 ? "" : "s");
        }

        public int CompareTo(object obj)
        {
            // Anything other than a TimeDuration becomes null, which the typed overload ranks with
            // -1.
            return CompareTo(obj as TimeDuration);
        }

        public override int GetHashCode()
        {
            // http://stackoverflow.com/questions/816933/is-there-a-built-in-way-to-hash-object/817028#817028
            {
                unchecked
                {
                    int result = (int)2166136261;
                    // The hash depends only on TotalSeconds, matching Equals, so 60 Seconds and 1
                    // Minute hash alike.
                    result *= 16777619 ^ TotalSeconds.GetHashCode();
                    return result;
                }
            }
        }

        public int CompareTo(TimeDuration other)
        {
            // Returning -1 places this instance before null, so null entries sort last.
            if (other == null)
                return -1;
            
            return TotalSeconds.CompareTo(other.TotalSeconds);
        }

        public override bool Equals(object obj)
        {
            // Equality is by length in seconds, so 1 Week equals 7 Days.
            var secondsDuration = obj as TimeDuration;
            if (secondsDuration != null)
                return TotalSeconds.Equals(secondsDuration.TotalSeconds);
            return false;
        }

        /// <summary>
        /// All arithmetic is int, so large counts leave the Int32 range: 25,000 Days is
        /// 2,160,000,000 seconds.
        /// </summary>
        public int ToSeconds(DateTimeOffset? referencePoint = null)
        {
            var utcNow = referencePoint ?? DateTimeOffset.UtcNow;
            switch (Unit)
            {
                case TimeUnit.Second:
                    return Duration;
                case TimeUnit.Minute:
                    return Duration*60;
                case TimeUnit.Hour:
                    return Duration*3600;
                case TimeUnit.Day:
                    return Duration*86400;
                case TimeUnit.Week:
                    return Duration*604800;
                case TimeUnit.Month:
                    return Duration*(DateTime.DaysInMonth(utcNow.Year, utcNow.Month)*86400);
                case TimeUnit.Year:
                    return Duration*((DateTime.IsLeapYear(utcNow.Year) ? 366 : 365)*86400);
                default:
                    throw new ArgumentOutOfRangeException("");
            }
        }
    }
}
