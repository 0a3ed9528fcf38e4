/*
 * Narrows a task query to one schedule area and one template section; both may stay null.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Queries
{
	public class InspectionTaskQuery : Query
	{
		public virtual int? ScheduleAreaId { get; set; }

		public virtual int? TemplateSectionId { get; set; }
	}

}
