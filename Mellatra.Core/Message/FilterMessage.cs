/*
 * Messenger message that carries a property ID and a subject string as settable payload.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Message
{
	public class FilterMessage : MvxMessage
	{
		public FilterMessage (object sender) : base(sender)
		{

		}

        public int PropertyID {get;set;}
        public string Subject { get; set; }		
	}
}
