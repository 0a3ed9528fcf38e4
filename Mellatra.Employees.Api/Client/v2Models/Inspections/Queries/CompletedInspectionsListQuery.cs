/*
 * Adds filters for listing completed inspections to the base Query; every filter is nullable and
 * can stay unset. The From and To pairs bound the completion date and the correction figure as
 * ranges.
 */
using System;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Queries
{
    public class CompletedInspectionsListQuery : Query
    {
		public virtual int? PropertyId { get; set; }

		public virtual int? BuildingId { get; set; }

		public virtual DateTimeOffset? DateCompletedFrom { get; set; }

		public virtual DateTimeOffset? DateCompletedTo { get; set; }

		public virtual int? TemplateId { get; set; }

		public virtual int? RequiresCorrectionFrom { get; set; }

		public virtual int? RequiresCorrectionTo { get; set; }

		public virtual int? EmployeeCompletedId { get; set; }
    }
}
