/*
 * Presentation hint carrying the property, building and area IDs, an inspection task ID,
 * instructions and flags for creating a work order.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.UI;

namespace Mellatra.Core.PresentationHints.Inspection
{
	public class InspectionTaskCreateWorkOrderHint : MvxPresentationHint
	{
		public int	PropertyId { get; set; }
		public int	BuildingId { get; set; }
		public int	AreaId { get; set; }
		public bool	DisableAttachments { get; set; }		
		public string Instructions { get; set; }		
		public int  InspectionTaskId { get; set; }
		public bool FromInspectionTaskDetail { get; set; }
	}
}
