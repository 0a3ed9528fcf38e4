/*
 * Saves a section's title, position and tasks within a template; TemplateSectionId is nullable, so
 * a section can be sent without an id.
 */
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class TemplateSectionSaveArgs
	{
		public virtual int? TemplateSectionId { get; set; }

		public virtual int TemplateId { get; set; }

		public virtual string Title { get; set; }

		public virtual int Sequence { get; set; }

		public virtual ICollection<TemplateSectionTaskSaveArgs> Tasks { get; set; }
	}
}
