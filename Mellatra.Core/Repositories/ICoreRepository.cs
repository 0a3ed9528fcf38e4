using Mellatra.Core.ViewModels;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for CoreRepository
	/// You should be using this repository for
	/// common function that needs to be used through out the app
	/// such as global search, etc
	/// </summary>
	public interface ICoreRepository
	{
		/// <summary>
		/// Gets if work order is local to disaptcher's view list
		/// true - single work order has already added to the dispatcher's view list
		/// false - single workorder has not been added to the list, already exist in the list
		/// used for single WO
		/// </summary>
		/// <returns>true if the logged in user is an admin or dispatcher and false otherwise</returns>
		bool IsTrWorkOrderLocal(int workOrderID);

		/// <summary>
		/// Gets if work order is local to technician's view list
		/// true - single work order has already added to the technician's view list
		/// false - single workorder has not been added to the list, already exist in the list
		/// used for single WO
		/// </summary>
		/// <returns>true if the logged in user is a technician and false otherwise</returns>
		bool IsPMWorkOrderLocal(int workOrderID);

		/// <summary>
		/// Gets if the employee is the logged in employee or is in the logged in user's pool.
		/// </summary>
		/// <returns>true if the employee is in the pool and false otherwise</returns>
		bool IsUserOrInUsersPool(int employeeID);

		/// <summary>
		/// Gets the lowest unused negative number in regards to current records in the database.
		/// </summary>
		int GetNextOfflineIdentifier();

		/// <summary>
		/// Returns the permissions that a user has for the given property id
		/// </summary>
		PropertyPermissionSet GetPermissions(int propertyID);

		/// <summary>
		/// Gets if a back work order is in local to the inspection's view list.
		/// If not, an empty work order will be created and assigned to be the inspection's Return WO
		/// </summary>
		bool IsInspectionLocal(int inspectionId);
	}
}
