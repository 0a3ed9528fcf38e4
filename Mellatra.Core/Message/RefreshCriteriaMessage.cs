/*
 * Messenger message that carries nothing beyond the sender handed to MvxMessage.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Message
{
public class RefreshCriteriaMessage : MvxMessage
    {
        public RefreshCriteriaMessage(object sender) : base(sender)
        {

        }
    }
}
