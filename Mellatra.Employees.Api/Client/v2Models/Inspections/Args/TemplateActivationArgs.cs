/*
 * Names a template and, through Deactivate, whether it is being deactivated rather than activated.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{	
	public class TemplateActivationArgs
	{
		public virtual int TemplateId { get; set; }

		public virtual bool Deactivate { get; set; }
	}
}
