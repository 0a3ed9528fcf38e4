/*
 * Data holder for saving an inspection task, where ScaleId may be null.
 */
namespace Mellatra.Core.Models
{
	public class InspectionTaskSaveArgs
	{
		public int TaskId { get; set; }
		public int? ScaleId { get; set; }
		public string Notes { get;set; }
		public bool ReuiresCorrection { get; set; }
	}
}
