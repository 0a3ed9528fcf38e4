/*
 * Carries a schedule's new location as a collection of area ids and free-text location details.
 */
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class ScheduleUpdateLocationArgs
	{
		public virtual int ScheduleId { get; set; }

		public virtual ICollection<int> AreaIds { get; set; }

		public virtual string LocationDetails { get; set; }

	}
}
