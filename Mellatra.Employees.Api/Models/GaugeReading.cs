/*
 * A synced gauge reading with its gauge and work order, units and optional bounds.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class GaugeReading : ISyncModel
    {
        public int GaugeId { get; set; }
        public int ID { get; set; }
        public int WorkOrderID { get; set; }
        public string DisplayId { get; set; }
        public string GaugeTitle { get; set; }
        public string UnitName { get; set; }
        public string UnitAbbreviation { get; set; }
        /// <summary>
        /// The min, max, value and reading time are nullable, where null means not set; the
        /// IsMissing flags are plain booleans set independently of them.
        /// </summary>
        public Decimal? MinValue { get; set; }
        public Decimal? MaxValue { get; set; }
        public Decimal? Value { get; set; }
        public DateTime? DateReadingTaken { get; set; }
        public DateTime DateUpdated { get; set; }
        public bool IsMissingValue { get; set; }
        public bool IsMissingMinValue { get; set; }
        public bool IsMissingMaxValue { get; set; }
    }
}
