/*
 * Lists inspection lists and actions; both enums start at 1, so MyWorkOrders is 2 and Cancel is 4.
 */
namespace Mellatra.Core.Models
{
	public enum InspectionList
	{
		MyIssuedList = 1,
		MyWorkOrders,
		OverviewPendingTasks,
		OverviewWorkOrders
	}

	public enum InspectionAction
	{
		Assign = 1,
		TimeTaken,
		Complete,
		Cancel
	}
}
