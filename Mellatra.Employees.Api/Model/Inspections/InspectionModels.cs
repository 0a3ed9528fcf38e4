/*
 * Inspection enums with explicit numeric values, where the order of declaration need not match
 * numeric order.
 */
using System;

namespace Mellatra.Model.Inspections
{
    public enum InspectionStatus
    {
        Open = 100,
        Assigned = 200,
        InProgress = 300,
        Cancelled = 400,
        Completed = 500,
        /// <summary>
        /// Scheduled (250) sorts between Assigned and InProgress even though it is declared later.
        /// </summary>
        Scheduled = 250,
        Incomplete = 350,
        ReadyForQA = 600
    }

    /// <summary>
    /// Passing true makes any use a compile error.
    /// </summary>
    [Obsolete("Shouldn't be used", true)]
    public enum InspectionTaskStatus
    {
        NotApplicable = 1,
        Fail = 2,
        Pass = 3
    }

    public enum HistoryEvent
    {
        Open = 100,
        Assigned = 200,
        InProgress = 250,
        TimeTaken = 300,
        Cancelled = 400,
        Completed = 500,
        /// <summary>
        /// The aliases share values, so Cancel equals Cancelled (400) and both Complete names equal
        /// Completed (500).
        /// </summary>
        Cancel = Cancelled,
        Complete = Completed,
        CompleteInspection = Completed,
        Comment = 600,
        SentToSupervisor = 700
    }

    public enum ScheduleFrequencyType
    {
        Once = 1,
        Weekly = 5,
        Biweekly = 10,
        Monthly = 15,
        SemiAnnually = 20,
        Annually = 25,
        OnDemand = 30
    }
}
