/*
 * Models a synced task on a work order, with impairment timing and task lines. A PmTaskLine stores
 * its value according to Type. "C" and "N" lines use the nullable CheckingValue, and "R" lines use
 * the ReadingValue string. IsMissingValue, GetValue and SetValue all switch on these same codes,
 * so a value round-trips through a string.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class PmTask : ISyncModel
    {
        public int ID { get; set; }
        public int WorkOrderID { get; set; }
        public int TimeTaken { get; set; }
        public int EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        public string Description { get; set; }
        public string Instructions { get; set; }
        public DateTime DateUpdated { get; set; }
        public int IncompleteLineCount { get; set; }
        public int CompleteableLineCount { get; set; }
        public bool IsImpairment { get; set; }
        public DateTime DateToCompleteImpairment { get; set; }
        public int ImpairmentCompleteTimerValue { get; set; }
        public PmEscalationUnit ImpairmentCompleteTimerUnit { get; set; }
        public ImpairmentStatus ImpairmentStatus { get; set; }
        public PmTaskLine[] TaskLines { get; set; }
    }

    public class PmTaskLine
    {
        public int ID { get; set; }
        public int TaskID { get; set; }
        public int? CheckingValue { get; set; }
        public string ReadingValue { get; set; }
        public string Detail { get; set; }
        public string Type { get; set; }

        public bool IsMissingValue()
        {
            switch (Type)
            {
                case "C":
                case "N":
                    // Zero counts as missing as well as null, so a line set to 0 is reported as
                    // missing.
                    return !CheckingValue.HasValue || CheckingValue.Value == 0;

                case "R":
                    return string.IsNullOrWhiteSpace(ReadingValue);

                // Any other Type, including null, is never reported missing.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the appropriate value based on the type.
        /// </summary>
        public string GetValue()
        {
            switch (Type)
            {
                case "C":
                case "N":
                    // A null CheckingValue gives an empty string, since Nullable ToString returns
                    // "" when there is no value.
                    return CheckingValue.ToString();

                case "R":
                    return ReadingValue;
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the appropriate value based on the type.
        /// </summary>
        public void SetValue(string value)
        {
            switch (Type)
            {
                case "C":
                case "N":
                    // Blank input clears the value; other text goes through int.Parse, so "12"
                    // stores 12, while "1.5" or out-of-range text throws.
                    CheckingValue = string.IsNullOrWhiteSpace(value) ? (int?)null : int.Parse(value);
                    break;

                case "R":
                    ReadingValue = value;
                    break;
            }
        }
    }
}
