/*
 * Filters for listing issued inspections by property, building, template and assigned employee;
 * each is nullable and may stay unset.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Queries
{
    public class IssuedInspectionsListQuery : Query
    {
		public virtual int? PropertyId { get; set; }

		public virtual int? BuildingId { get; set; }

		public virtual int? TemplateId { get; set; }

		public virtual int? EmployeeAssignedId { get; set; }
    }
}
