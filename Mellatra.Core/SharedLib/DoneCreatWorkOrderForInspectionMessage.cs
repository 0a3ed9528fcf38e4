/*
 * Messenger message with no payload; subscribers learn only the sender.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.SharedLib
{
	public class DoneCreatWorkOrderForInspectionMessage : MvxMessage
	{
		public DoneCreatWorkOrderForInspectionMessage (object sender) : base(sender)
		{
		}
	}
}
