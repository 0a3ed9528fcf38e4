/*
 * Describes one history entry for an inspection. The ids, both dates and the duration are nullable
 * and may stay unset, while InspectionId, Event and DispatchImmediatly always hold a value,
 * defaulting to zero or false.
 */
using System;
using Mellatra.Model.Inspections;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class InspectionHistoryArgs
	{
		public virtual int? HistoryId { get; set; }

		public virtual int InspectionId { get; set; }

		public virtual int? HistoryEmployeeId { get; set; }

		public virtual DateTimeOffset? HistoryDate { get; set; }

		public virtual DateTimeOffset? WorkStartedDate { get; set; }

		public virtual HistoryEvent Event { get; set; }

		public virtual string Notes { get; set; }

		public virtual int? DurationInMinutes { get; set; }

		public virtual bool DispatchImmediatly { get; set; }
	}
}
