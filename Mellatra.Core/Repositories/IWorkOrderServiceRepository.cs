using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for WorkOrderService.
	/// This repository can be used to:
	/// 1. Assign services data to a Work Order
	/// 2. Retrieve services data based on work orders and tenants Leases
	/// </summary>
	public interface IWorkOrderServiceRepository
	{
		/// <summary>
		/// Gets Lease information to assign to the work order
		/// </summary>
		Task<Lease> GetLease(int leaseId);

		/// <summary>
		/// Gets available leases for Tenant based on a buildings meters.
		/// </summary>
		Task<IEnumerable<Lease>> GetLeasesByTenant(int tenantId);

		/// <summary>
		/// Gets a list of WorkOrderServices associated with a provided work order.
		/// </summary>
		Task<IEnumerable<WorkOrderService>> GetByWorkOrder(int workorderId);

		/// <summary>
		/// Saves WorkOrderService to backend list.
		/// </summary>
		Task<SaveResult> Save(WorkOrderService wos);

		/// <summary>
		/// Saves a work order as NotBillable by creating a WorkOrderService attachted to the work order.
		/// This does not assign any billing information to the work order.
		/// </summary>
		Task<SaveResult> SaveNotBillable(int workOrderId);

		/// <summary>
		/// Deletes a work order service from DynamicsAX and local database
		/// </summary>
		Task<Employees.Api.Client.v2Models.SaveResult> Delete(int wosId);

		/// <summary>
		/// Gets the list of services associated to the given workorder id
		/// </summary>
		Task<int> GetServicesCount(int workorderId);

		/// <summary>
		/// Gets a lease count depending on the meter and reading provided
		/// </summary>
		Task<int> GetTenantLeaseCount(int tenantId);

		/// <summary>
		/// Gets a work order service by ID
		/// </summary>
		/// <param name="woServiceId">Work order service id</param>
		Task<WorkOrderService> GetById(int woServiceId);
	}
}
