/*
 * A time-off period with an id and a date range; Expired is recomputed on every read by comparing
 * DateTo with the local current time.
 */
using System;

namespace Mellatra.Employees.Api.Client.v2Models.GeoDispatch
{
    public class EmployeeVacation
    {
        public int VacationId { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }

        /// <summary>
        /// Get PTO expiration
        /// </summary>
        public bool Expired => DateTo < DateTime.Now;
    }
}
