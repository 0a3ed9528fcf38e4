/*
 * Messenger message that carries a single work order as its settable payload.
 */
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Message
{
public class WoMessage : MvxMessage
    {
        public WoMessage(object sender) : base(sender)
        {

        }

		public WorkOrderTr WorkOrder { get; set;}
    }
}
