/*
 * Identifies one section to deactivate by its own id and its template's id.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class TemplateSectionDeactivateArgs
	{
		public virtual int TemplateSectionId { get; set; }

		public virtual int TemplateId { get; set; }
	}
}
