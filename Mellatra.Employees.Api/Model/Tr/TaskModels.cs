/*
 * Enums for the source of a task request and for estimate status and history.
 */
namespace Mellatra.Model.Tr
{
    public enum RequestSource
    {
        TenantEmail = 1,
        TenantWeb = 2,
        Internal = 3,
        Mobile = 4
    }

    public enum EstimateStatus
    {
        /// <summary>
        /// None (0) is the value of an uninitialized EstimateStatus.
        /// </summary>
        None = 0,
        Open = 10,
        PendingApproval = 30,
        Approved = 40,
        Rejected = 50,
        Cancelled = 60
    }

    public enum EstimateHistoryEvent
    {
        Created = 10,
        Requested = 20,
        SentForApproval = 30,
        Approved = 40,
        Rejected = 50,
        Cancelled = 60
    }
}
