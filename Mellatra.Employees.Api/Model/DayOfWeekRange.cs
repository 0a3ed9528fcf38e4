/*
 * Day-of-week range whose attribute lets a range such as Friday to Monday wrap from Saturday to
 * Sunday.
 */
using System;

namespace Mellatra.Model
{
    [CyclicRange(typeof(DayOfWeek), DayOfWeek.Sunday, DayOfWeek.Saturday)]
    public class DayOfWeekRange : Range<DayOfWeek>
    {
        public DayOfWeekRange()
        {
        }

        public DayOfWeekRange(DayOfWeek from, DayOfWeek to) : base(from, to)
        {
        }
    }
}
