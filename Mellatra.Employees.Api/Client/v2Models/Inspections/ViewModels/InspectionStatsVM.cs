/*
 * Per-inspection score and task counts; Result is nullable, while the three counts are plain
 * integers that default to zero.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591
    public class InspectionStatsVM
    {
        public virtual int InspectionId { get; set; }

        public virtual double? Result { get; set; }

        public virtual int RequiresCorrectionCount { get; set; }


        public virtual int TotalTasks { get; set; }

        public virtual int CompletedTasks { get; set; }
    }
#pragma warning restore CS1591
}
