/*
 * Carries two arrays of Service models: those for the request type and all other services.
 */
namespace Mellatra.Core.ViewModels.Tr
{
    using Employees.Api.Models;

    public class ServicePickerView
    {
        public Employees.Api.Models.Service[] RequestTypeServices { get; set; }

        public Employees.Api.Models.Service[] AllOtherServices { get; set; }
    }
}
