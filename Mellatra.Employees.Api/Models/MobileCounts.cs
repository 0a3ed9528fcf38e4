/*
 * Five Tr work-order counters: outstanding, scheduled, requiring dispatch, escalated and
 * completed.
 */
namespace Mellatra.Employees.Api.Models
{
    public class MobileCounts
    {
        public int TrOutstanding { get; set; }
        public int TrScheduled { get; set; }
        public int TrRequiresDispatch { get; set; }
        public int TrEscalated { get; set; }
        public int TrCompleted { get; set; }
    }
}
