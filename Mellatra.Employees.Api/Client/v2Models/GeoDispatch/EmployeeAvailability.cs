/*
 * One weekly availability window, pairing a weekday with start and end times of day held as
 * TimeSpan values.
 */
using System;

namespace Mellatra.Employees.Api.Client.v2Models.GeoDispatch
{
    public class EmployeeAvailability
    {
        public System.DayOfWeek DayOfWeek { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
    }
}
