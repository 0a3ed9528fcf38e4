/*
 * A label and data pair; WorkOrderTr keeps arrays of these as JSON.
 */
namespace Mellatra.Employees.Api.Models
{
    public class CustomFields
    {
        public string Label { get; set; }
        public string Data { get; set; }
    }
}
