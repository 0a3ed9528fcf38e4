using System;
using System.Threading;
using System.Threading.Tasks;
using Mellatra.Core.ViewModels;
using Mellatra.Core.Views.Tr;
using Mellatra.Employees.Api.Client.v2Models.Tr.Args;
using Mellatra.Employees.Api.Models;
using Newtonsoft.Json;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for WorkOrderTrRepository.
	/// 1. Retrieve list of techncians, todo workorders, escalations, alerts, and completed
	/// 2. Retrieve list of lookup lists for search purposes, and dispatcher work, all properties
	/// 3. Assign technician and manage current technician filter list, and recents of work orders.
	/// </summary>
	public interface IWoTrRepository
	{
		/// <summary>
		/// Gets a single work order
		/// </summary>
		Task<WorkOrderTr> GetByID(int workOrderID, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets the associated work order id based on the work order v1 id
		/// </summary>
		/// <param name="displayID">DisplayId of the workorder which is the 000RequestID</param>
		/// <returns>Work order ID</returns>
		Task<int> GetByDisplayID(string displayID, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets work order based on view.
		/// Can only be used to retrieve 
		/// or Alerts lists
		/// Returns the Not done chain for employee
		/// </summary>
		Task<QueryResult<WorkOrderTr>> Search(WoListSearchView view, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Assigns and sends dispatch to 
		/// </summary>
		Task<SaveResult> AssignAndDispatch(DispatchArgs args);

		/// <summary>
		/// Retrieves the action message and comment from the provided workorderId
		/// </summary>
		/// <param name="workOrderId">The WorkOrder Id</param>
		Task<ActionMessageView> GetActionMessage(int workOrderId);

		/// <summary>
		/// Get list of work order based on provided list type and arguments
		/// </summary>
		/// <returns>Work order list and total count</returns>
		Task<QueryResult<WorkOrderTr>> GetTrWorkOrderList(WoListType listType, WoListSearchView search, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets a count of requests by the registered employees pools.
		/// </summary>
		Task<int> GetMyWorkCount(int propertyID, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Get number of new work orders
		/// </summary>
		Task<int> UnReadCount();

		/// <summary>
		/// Gets the number of new work orders for the given property only. UnReadCount above is not
		/// limited to a property, so the two counts can differ.
		/// </summary>
		Task<int> UnreadWorkCountByPropertyId(int propertyID);

		/// <summary>
		/// Event called when the new work Count is changed.
		/// </summary>
		event EventHandler<int> IsNewCountChanged;

		/// <summary>
		/// Marks work order as read, where new = false
		/// </summary>
		Task MarkAsRead(int workOrderId);

		/// <summary>
		/// Gets my work work queue for TR requests
		/// </summary>
		/// <returns>MyWorks list and total count</returns>
		Task<QueryResult<WorkOrderTr>> GetMyWorkList(WoListSearchView view, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets the main outstanding queue for TR requests, does not include escalations
		/// </summary>
		/// <returns>Outstanding list and total count</returns>
		Task<QueryResult<WorkOrderTr>> GetOutstandingList(WoListSearchView view, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets the Scheduled queue for TR requests, filtered down to only service request types
		/// </summary>
		/// <returns>Scheduled requests list and total count</returns>
		Task<QueryResult<WorkOrderTr>> GetScheduledList(WoListSearchView view, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets the list of work orders that needs to be dispatch
		/// </summary>
		/// <returns>Todispatch list and total count</returns>
		Task<QueryResult<WorkOrderTr>> GetToDispatchList(WoListSearchView view, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets the list of TR requests that have been escalated
		/// </summary>
		/// <returns>Escalations list and total count</returns>
		Task<QueryResult<WorkOrderTr>> GetEscalationList(WoListSearchView view, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets the completed list of TR requests
		/// </summary>
		/// <returns>Completed list and total count</returns>
		Task<QueryResult<WorkOrderTr>> GetCompletedList(WoListSearchView view, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Gets the building, request types and tenants for a given property by propertyId.
		/// </summary>
		Task<CreateDataView> GetBuildingRequestTypesTenantsForProperty(int propertyId);

		/// <summary>
		/// Changes the TR status for a work order as invoice received.
		/// </summary>
		/// <param name="workOrderId">Work oder id</param>
		Task<SaveResult> SetInvoiceReceived(int workOrderId);

		/// <summary>
		/// Saves the work order service as SubType, Equipment and description. 
		/// </summary>
		/// <param name="wos">Work Order Service object</param>
		Task<SaveResult> SaveWos(WorkOrderService wos);

		/// <summary>
		/// Saves the Lease, Meter and MeterReading for a work order.
		/// </summary>
		/// <param name="args">Lease Args</param>
		Task<SaveResult> UpdateLease(LeaseArgs args);

		/// <summary>
		/// Resets the Lease and all connected attributes
		/// </summary>
		Task<SaveResult> ResetLease(int workOrderId);

		/// <summary>
		/// Creates a work order from the given args together with its attachments. Because
		/// attachments is params, it may be left out, and then the method receives an empty array.
		/// A caller can still pass null explicitly, so implementations should not assume the array
		/// is non-null.
		/// </summary>
		Task<SaveResult> Create(WoCreateArgs wo, params FileAttachment[] attachments);
	}
}
