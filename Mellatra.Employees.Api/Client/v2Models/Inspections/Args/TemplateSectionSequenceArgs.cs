/*
 * Places one template section at a given sequence position within its template.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class TemplateSectionSequenceArgs
	{
		public virtual int TemplateId { get; set; }

		public virtual int TemplateSectionId { get; set; }

		public virtual int Sequence { get; set; }
	}
}
