/*
 * One history entry of an inspection, with its event, notes, duration, employees and times. Two
 * non-virtual DateTime properties wrap the DateTimeOffset values: reading gives the clock time
 * without its offset, and setting turns a DateTime into a DateTimeOffset.
 */
using Mellatra.Model.Inspections;

using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591
    public class InspectionHistoryVM
    {
        /// <summary>
        /// For sync only
        /// </summary>
        public virtual int HistoryId { get; set; }

        public virtual string Notes { get; set; }

        public virtual int? DurationInMinutes { get; set; }

        public virtual HistoryEvent Event { get; set; }

        public virtual DateTimeOffset HistoryDate { get; set; }

        public DateTime HistoryDateLocal
        {
            get
            {
                // Drops the offset, so a stored 09:30-05:00 reads back as 09:30.
                return HistoryDate.DateTime;
            }
            set
            {
                // Kind is forced to Unspecified before the implicit conversion, so the machine's
                // local offset is applied even to a Utc value: 10:00 Utc kind becomes 10:00-05:00
                // on a UTC-5 machine, not 10:00+00:00.
                value = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
                this.HistoryDate = value;
            }
        }

        public virtual int? HistoryEmployeeId { get; set; }

        public virtual string HistoryEmployeeName { get; set; }

        public virtual int? EmployeeUpdatedId { get; set; }

        public virtual string EmployeeUpdatedName { get; set; }

        public virtual int InspectionId { get; set; }

        public virtual DateTimeOffset? WorkStartedDate { get; set; }

        public DateTime? WorkStartedDateTime
        {
            get
            {
                return this.WorkStartedDate.HasValue ? this.WorkStartedDate.Value.DateTime : (DateTime?)null;
            }
            set
            {
                if (value.HasValue)
                {
                    // Same conversion as HistoryDateLocal; a null input skips SpecifyKind and
                    // clears WorkStartedDate.
                    value = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
                }

                this.WorkStartedDate = value;
            }
        }
    }

#pragma warning restore CS1591
}
