/*
 * Result entry for one inspection task; here ScaleId is nullable, so a task result can be given
 * without a scale.
 */
namespace Mellatra.Employees.Api.Client.v2Models.Inspections.Args
{
	public class InspectionTaskResultEntryArgs
	{
		public virtual int InspectionTaskId { get; set; }

		public virtual int InspectionId { get; set; }

		public virtual int? ScaleId { get; set; }

		public virtual bool RequiresCorrection { get; set; }

		public virtual string Notes { get; set; }

		public virtual bool HasWorkOrderId { get; set; }

	}
}
