/*
 * Identifies the schedule to cancel and carries free-text notes about it.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class ScheduleCancelArgs
	{
		public virtual int ScheduleId { get; set; }

		public virtual string Notes { get; set; }
	}
}
