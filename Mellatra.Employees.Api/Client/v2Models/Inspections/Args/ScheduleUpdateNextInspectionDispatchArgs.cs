/*
 * Sets the assignee and dates for a schedule's next inspection; both dates are non-nullable, so an
 * unset one is DateTimeOffset.MinValue.
 */
using System;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class ScheduleUpdateNextInspectionDispatchArgs
	{
		public virtual int ScheduleId { get; set; }

		public virtual int? EmployeeAssignedId { get; set; }

		public virtual DateTimeOffset IssueDate { get; set; }

		public virtual DateTimeOffset CompleteByDate { get; set; }
	}
}
