/*
 * Filter set for listing corrected inspection tasks; each member is nullable so it can stay unset,
 * and DateCompletedFrom with DateCompletedTo bound a completion-date range.
 */
using System;
using Mellatra.Employees.Api.Models;
using Mellatra.Model;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Queries
{
    public class CorrectedTasksListQuery : Query
    {
		public int? PropertyId { get; set; }

		public int? TemplateId { get; set; }

		public int? RequestTypeId { get; set; }

		public int? BuildingId { get; set; }

		public DateTimeOffset? DateCompletedFrom { get; set; }

		public DateTimeOffset? DateCompletedTo { get; set; }

		public int? EmployeeAssignedId { get; set; }
		
    }
}
