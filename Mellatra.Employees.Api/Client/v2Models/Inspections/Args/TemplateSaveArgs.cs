/*
 * TemplateId is nullable, so these arguments can be sent without an id; the name and scale
 * definitions travel together.
 */
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{	
	public class TemplateSaveArgs
	{
		public virtual int? TemplateId { get; set; }

		public virtual string Name { get; set; }

		public virtual ICollection<ScaleDefinitionCreateArgs> ScaleDefinitions { get; set; }
	}
}
