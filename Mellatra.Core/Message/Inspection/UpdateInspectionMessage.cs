/*
 * Messenger message for inspections that carries only the sender given to MvxMessage.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Message.Inspection
{
	public class UpdateInspectionMessage : MvxMessage
    {
        public UpdateInspectionMessage(object sender) : base(sender)
        {

        }
    }
}
