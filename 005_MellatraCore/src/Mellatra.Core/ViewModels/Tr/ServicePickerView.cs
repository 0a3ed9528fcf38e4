namespace Mellatra.Core.ViewModels.Tr
{
    using Employees.Api.Models;

    public class ServicePickerView
    {
        public Service[] RequestTypeServices { get; set; }

        public Service[] AllOtherServices { get; set; }
    }
}
