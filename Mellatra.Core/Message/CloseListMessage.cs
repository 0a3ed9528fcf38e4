/*
 * Messenger message that carries nothing beyond the sender handed to MvxMessage.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Message
{
    public class CloseListMessage : MvxMessage
    {
        public CloseListMessage(object sender) : base(sender)
        {

        }
    }
}
