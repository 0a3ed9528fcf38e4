/*
 * Messenger message that bundles a menu selection, a work order history event and a work order,
 * each set separately after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.Models;

namespace Mellatra.Core.Message
{
public class WoActionMessage : MvxMessage
    {
        public WoActionMessage(object sender) : base(sender)
        {

        }

		public WoMenuSelection Selection { get; set; }
		public WoHistoryEvent Event { get; set; }
		public WorkOrderTr WorkOrder { get; set; }
    }
}
