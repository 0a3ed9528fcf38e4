using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for GPS Tracking Repository.
	/// You should be using this repository to:
	/// 1. Track History of Technician completion of a given workorder.
	/// </summary>
	public interface IWoHistoryRepository
	{
		/// <summary>
		/// Request to save the GPS history associated with a technicians completion of currently working on a work order.
		/// </summary>
		/// <param name="history">WorkOrderHistory</param>
		/// <returns>SaveResult</returns>
		Task<SaveResult> Save(WoHistory history);

		/// <summary>
		/// Request to get the GPS history associated with a work order.
		/// </summary>
		/// <param name="workOrderID">Work Order ID</param>
		/// <returns>List of WorkOrderHistory</returns>
		Task<IEnumerable<WoHistory>> GetByWorkOrder(int workOrderID);

		/// <summary>
		/// Get the total time taken for a workorder.  Not minutes, but decimal of time.
		/// </summary>
		Task<decimal> GetTotalTimeTakenForWorkOrder(int workOrderID);

        /// <summary>
        /// Gets the Total Time Taken for a Pm Task
        /// </summary>
        /// <param name="pmTaskID">Pm Task Id</param>
        /// <param name="workOrderID">Work Order Id</param>
        /// <returns>Total Time Taken</returns>
        Task<decimal> GetTotalTimeTakenForTask(int pmTaskID, int workOrderID);
    }
}
