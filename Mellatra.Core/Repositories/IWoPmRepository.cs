using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for WorkOrderPMRepository.
	/// 1. Retrieve list of lookups for search purposes.
	/// 2. Retrieve list of work orders to work on.
	/// 3. Retrieve single work order using search criteria.
	/// </summary>
	public interface IWoPmRepository
	{
		/// <summary>
		/// Gets the number of requested work orders as per parameter input to indicate records
		/// that require further information.
		/// </summary>
		/// <param name="woID">Work order to check</param>
		Task<int> GetMissingValuesCount(int woID, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Returns the amount of Pm work orders currently saved.
		/// </summary>
		Task<int> GetMyWorkCount(int propertyID, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Function to get single work order.
		/// </summary>
		/// <param name="woID">Work Order ID</param>
		/// <returns>Task of WorkOrderPmViewModel </returns>
		Task<WorkOrderPm> GetByID(int woID, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Get available references for provided work order
		/// </summary>
		/// <param name="woId">Work order id</param>
		/// <returns>List of EquipmentReference</returns>
		Task<IEnumerable<EquipmentReference>> GetReferences(int woId);

		/// <summary>
		/// Function to get work order list from the server.
		/// </summary>
		/// <param name="view">Search Parameters</param>
		/// <returns>Task of QueryResult less Work Order PM that has no decimal value and cannot be sure to never be null.</returns>
		Task<QueryResult<WorkOrderPm>> GetMyWorkList(WoListSearchView view, CancellationToken token = new CancellationToken());

		/// <summary>
		/// Function to complete work order.
		/// </summary>
		/// <param name="woID">Work Order ID</param>
		/// <param name="notifySupervisor">Indicator for escalation email</param>
		/// <param name="notes">Notes</param>
		Task<SaveResult> Complete(int woID, bool notifySupervisor, string notes);

		/// <summary>
		/// Gets the trades to use as lookup list
		/// </summary>
		/// <returns>IEnumerable of GenericListData</returns>
		Task<IEnumerable<GenericListView>> GetTrades();

		/// <summary>
		/// Gets the equipments to use as lookup list
		/// </summary>
		/// <returns>IEnumerable of GenericListData</returns>
		Task<IEnumerable<GenericListView>> GetEquipments(int buildingId);

		/// <summary>
		/// Searches for equipments, based on filter/params given
		/// To use as lookup list, these are not stored loally
		/// </summary>
		/// <param name="propertyId">property id</param>
		/// (opt) <param name="buildngId">building id</param>
		/// (opt) <param name="floor">floor</param>
		/// (opt) <param name="suit">suit</param>
		/// <returns>IEnumerable of GenericListData</returns>
		Task<EquipmentSearchResult> SearchEquipments(int propertyId, int buildngId = 0, string floor = "", string suit = "");

		/// <summary>
		/// Searches for equipment, based on id given
		/// To use as lookup list, these are not stored loally
		/// </summary>
		/// <param name="equipmentId">equipment id</param>
		/// <returns>IEnumerable of GenericListData</returns>
		Task<Equipment> GetEquipmentById(int equipmentId);

		/// <summary>
		/// Searches for equipments, based on asset tag given
		/// To use as lookup list, these are not stored loally
		/// </summary>
		/// <param name="assetTag">asset tag string to search</param>
		/// <returns>AssetCodeSearchResult</returns>
		Task<AssetCodeSearchResult> GetEquipmentsForAssetTag(string assetTag);

		/// <summary>
		/// Request service to create a new Work Order from a mobile device using the data stored in the repository.
		/// </summary>
		Task<SaveResult> Create(WorkOrderPm wo, params FileAttachment[] attachments);

		/// <summary>
		/// Generates a real work oder out of a WO PM schedule
		/// Used by: scan assettag calling server to generated wo from wo schedule item
		/// </summary>
		/// <param name="scheduleId">schedule item id</param>
		/// <param name="dateSchedule">date of the wo schedule item</param>
		Task<Employees.Api.Models.SaveResult> GenerateRealWorkOrder(int scheduleId, DateTime dateSchedule);

		/// <summary>
		/// Assign a technician to/dispatch a workorder pm (available for super admin level)
		/// </summary>
		/// <param name="args">The args.</param>
		Task<SaveResult> AssignDispatch(DispatchArgs args);

		/// <summary>
		/// Assign a technician to a WorkOrderPM.
		/// </summary>
		/// <param name="args">The dispatch args.</param>
		Task<SaveResult> AssignWODispatch(DispatchArgs args);

		/// <summary>
		/// Calls web service endpoint to execute requested action (bad path code and escalatation).
		/// </summary>
		Task<SaveResult> SaveAction(WoPmActionArgs args);

		/// <summary>
		/// Gets the number of unread work orders
		/// </summary>
		Task<int> UnReadCount();

		/// <summary>
		/// Unread count limited to one property; UnReadCount takes no property.
		/// </summary>
		Task<int> UnreadWorkCountByPropertyId(int propertyID);
		/// <summary>
		/// Marks the workOrder as read.
		/// </summary>
		Task MarkAsRead(int workOrderId);

		/// <summary>
		/// Event triggered when the unread count is changed.
		/// </summary>
		event EventHandler<int> IsNewCountChangedPM;
	}
}
