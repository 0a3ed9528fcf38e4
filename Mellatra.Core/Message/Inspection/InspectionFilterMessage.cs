/*
 * Messenger message that carries a property ID and an array of sort option strings, which is null
 * until assigned.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Message.Inspection
{
	public class InspectionFilterMessage : MvxMessage
	{
		public InspectionFilterMessage (object sender) : base(sender)
		{
		}

		public int PropertyID {get;set;}
		public string [] SortOptions { get; set; }
	}
}
