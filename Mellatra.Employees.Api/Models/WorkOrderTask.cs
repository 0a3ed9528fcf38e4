/*
 * A task's description and estimated minutes, listed in EquipmentWorkOrder.Tasks.
 */
namespace Mellatra.Employees.Api.Models
{
    public class WorkOrderTask
    {
        public string Description { get; set; }
        public int MinutesEstimated { get; set; }
    }
}
