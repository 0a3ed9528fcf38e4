/*
 * Names a work order, an employee, a history event and notes for one action.
 */
namespace Mellatra.Employees.Api.Models
{
    public class WoPmActionArgs
    {
        public int WorkOrderId { get; set; }
        public int EmployeeId { get; set; }
        public WoHistoryEvent Event { get; set; }
        public string Notes { get; set; }
    }
}
