/*
 * Changes a schedule's assignee, frequency and timing; IssueDate here is non-nullable, so an unset
 * date is DateTimeOffset.MinValue.
 */
using System;
using Mellatra.Model.Inspections;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class ScheduleUpdateDispatchArgs
	{
		public virtual int ScheduleId { get; set; }

		public virtual int? EmployeeAssignedId { get; set; }

		public virtual ScheduleFrequencyType Frequency { get; set; }

		public virtual DateTimeOffset IssueDate { get; set; }

		public virtual int DaysToComplete { get; set; }
	}
}
