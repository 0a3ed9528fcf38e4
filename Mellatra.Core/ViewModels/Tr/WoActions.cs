/*
 * Flags that tell the work order screens which actions the current user may take on an order;
 * GetWoActions fills them, and any flag it does not set stays false.
 */
namespace Mellatra.Core.ViewModels.Tr
{
    public class WoActions
    {
        public bool CanAssign { get; set; }
        public bool CanAccept { get; set; }
        public bool CanReject { get; set; }
        public bool CanDelay { get; set; }
        public bool CanTravel { get; set; }
        public bool CanStartWork { get; set; }
        public bool CanAddTimeTaken { get; set; }
        public bool CanComplete { get; set; }
        public bool CanClose { get; set; }
        public bool CanShowServices { get; set; }
        public bool CanShowServiceDollarValues { get; set; }
        public bool CanCloseOnComplete { get; set; }
    }
}
