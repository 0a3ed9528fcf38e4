/*
 * Messenger message that carries a lease ID, which defaults to zero until set.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Message
{
	public class LeaseMessage : MvxMessage
	{
		public LeaseMessage(object sender) : base(sender)
        {

        }

		public int LeaseID { get; set; }
	}
}
