/*
 * Inputs for creating an inspection schedule from a template. Location comes from a required
 * PropertyId, an optional BuildingId, a collection of area ids and free-text details, while the
 * assignee and issue date are nullable and may stay unset.
 */
using System;
using System.Collections.Generic;
using Mellatra.Model.Inspections;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class ScheduleCreateArgs
	{
		public virtual int TemplateId { get; set; }

		public virtual int EstimatedCompletionTimeInMinutes { get; set; }
		
		public virtual string GeneralInspectionNote { get; set; }
		
		public virtual int PropertyId { get; set; }
		
		public virtual int? BuildingId { get; set; }
		
		public virtual ICollection<int> AreaIds { get; set; }
		
		public virtual string LocationDetails { get; set; }
		
		public virtual int? EmployeeAssignedId { get; set; }
		
		public virtual ScheduleFrequencyType Frequency { get; set; }
		
		public virtual DateTimeOffset? IssueDate { get; set; }
		
		/// <summary>
		/// No range check is made here, so zero or negative values pass through unchanged.
		/// </summary>
		public virtual int DaysToComplete { get; set; }
	}
}
