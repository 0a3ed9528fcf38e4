/*
 * Filters for listing items that require correction, by property, building, template, request
 * type, assignee, priority, completion-date range, last work order status and a ShowOnly state;
 * every filter is nullable.
 */
using System;
using Mellatra.Employees.Api.Models;
using Mellatra.Model;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Queries
{	
    public class RequiresCorrectionListQuery : Query
    {
		public enum ShowOnlyEnum
		{
			Pending = 100,
			InProgress = 200,
			/// <summary>
			/// Fixed aliases Pending, so both hold 100 and compare equal, and ToString on that
			/// value may return either name.
			/// </summary>
			Fixed = Pending
		}
		public int? PropertyId { get; set; }

		public RequiresCorrectionListQuery.ShowOnlyEnum? ShowOnly { get; set; }

		public int? RequestTypeId { get; set; }

		public int? BuildingId { get; set; }

		public DateTimeOffset? DateCompletedFrom { get; set; }

		public DateTimeOffset? DateCompletedTo { get; set; }

		public int? TemplateId { get; set; }

		public WorkOrderStatus? LastEvent { get; set; }

		public int? EmployeeAssignedId { get; set; }

		public Int16? Priority { get; set; }
    }
}
