/*
 * Messenger message that carries a Service from the API models; the property type is written fully
 * qualified.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.Message
{
    public class ServicePickerMessage : MvxMessage
    {
        public ServicePickerMessage(object sender) : base(sender)
        {

        }

        public Employees.Api.Models.Service SelectedService { get; set; }
    }
}
