/*
 * Corrective and WorkOrderAssigned equal Real (1), WorkOrderRequest equals Virtual, and
 * WorkOrderVirtual equals OnDemand.
 */
namespace Mellatra.Employees.Api.Models
{
    public enum WorkOrderType
    {
		Real = 1
		, Virtual = 2
		, OnDemand = 3
		, Corrective = Real
		, WorkOrderAssigned = Real
		, WorkOrderVirtual = OnDemand
		, WorkOrderRequest = Virtual
    }
}
