/*
 * IsActive is tri-state: true, false, or null when left unset.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Queries
{
    public class InspectionTemplatesListQuery: Query
    {
		public virtual bool? IsActive { get; set; }
    }
}
