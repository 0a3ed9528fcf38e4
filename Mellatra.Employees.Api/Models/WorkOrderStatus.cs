namespace Mellatra.Employees.Api.Models
{
    /// <summary>
    /// Values are compared by number for life-cycle order, so keep each member's value when adding
    /// new ones.
    /// </summary>
    public enum WorkOrderStatus
    {
		None = 0
		, Open = 6
		, Delayed = 10
		, Cancelled = 12
		, Completed = 14
		, Closed = 16
		, Verified = 18
		, Billed = 20
		, PendingReversalVerification = 21
		, Reversed = 22
		, ReversedBilled = 24

		// Mobile statuses, numbered to keep the life-cycle order (open ones below Completed)
		, Assigned = 7
		, AssignedToPool = 8
		, InProgress = 9
		, Pending = 11
		, BillingApproval = 15
		, Invoiced = 19
    }
}
