/*
 * Client for the workorderservice route, covering WorkOrderService entries attached to a work
 * order. It lists and counts them by work order, saves them and adds a not-billable entry. It
 * deletes entries by id and lists a tenant's leases.
 */
using Mellatra.Employees.Api.Models;
using Serilog;
using SerilogTimings.Extensions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
    public class WorkOrderServiceService : GenericService<WorkOrderService>
    {
        public WorkOrderServiceService() : base("workorderservice")
        {
        }

        public Task<IEnumerable<WorkOrderService>> GetByWorkOrder(int workOrderID)
        {
            var url = GetUrl("woservices", workOrderID);
            return GetAsync<IEnumerable<WorkOrderService>>(url);
        }

        public int GetCountByWo(int workOrderID)
        {
            var url = GetUrl("count", workOrderID);
            // A blocking call whose count comes back as a plain int.
            return Get<int>(url);
        }

        public Task<SaveResult> Save(WorkOrderService service)
        {
            return CreateAsync(service);

        }

        public Task<SaveResult> SaveNotBillable(int workOrderId)
        {
            // The bare work order id is the JSON body, not a wrapping object.
            return SendJsonDataAsync<SaveResult>(GetUrl("addnotbillable"), "POST", workOrderId);
        }

        public Task<bool> Delete(int wosId)
        {
            // Sends the DELETE verb with the id as the JSON body; the task yields the bool result.
            return SendJsonDataAsync<bool>(GetUrl("delete"), "DELETE", wosId);
        }

        public Task<IEnumerable<Lease>> GetLeases(int tenantId)
        {
            // tenantId goes in the path of the leases action, and the result is a list of Lease
            // records.
            var url = GetUrl("leases", tenantId);
            return GetAsync<IEnumerable<Lease>>(url);
        }
    }
}
