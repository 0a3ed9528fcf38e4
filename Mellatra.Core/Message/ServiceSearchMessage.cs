/*
 * Messenger message that carries a search text string, which is null until the sender assigns it.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
namespace Mellatra.Core.Message
{
	public class ServiceSearchMessage : MvxMessage
    {
        public ServiceSearchMessage(object sender) : base(sender)
        {

        }

        public string SearchText { get; set; }
    }
}
