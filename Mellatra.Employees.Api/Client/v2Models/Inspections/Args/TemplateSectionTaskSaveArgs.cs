/*
 * One task within a template section, with its text, position and weight; TemplateTaskId is
 * nullable and IsDeleted marks the task as deleted.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{	
	public class TemplateSectionTaskSaveArgs
	{
		public virtual int? TemplateTaskId { get; set; }

		public virtual int TemplateSectionId { get; set; }

		public virtual string Description { get; set; }

		public virtual int Sequence { get; set; }

		public virtual int Weight { get; set; }
		
		public virtual bool IsDeleted { get; set; }
	}
}
