/*
 * One area of an inspection schedule, with its id, name and a flag that marks whether the area is
 * a floor.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels
{
#pragma warning disable CS1591

    /// <summary>
    /// Schedule area data
    /// </summary>
    public class ScheduleAreaVM
    {
        public virtual int ScheduleAreaId { get; set; }

        public virtual string Name { get; set; }

        public virtual bool IsFloor { get; set; }
    }

#pragma warning restore CS1591
}
