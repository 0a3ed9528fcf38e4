/*
 * Lists a template's sections in their new order, each entry carrying its own section id and
 * sequence number.
 */
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class TemplateReorderSectionsArgs
	{
		public virtual int TemplateId { get; set; }

		public virtual ICollection<TemplateSectionSequenceArgs> OrderedSections { get; set; }
	}
}
