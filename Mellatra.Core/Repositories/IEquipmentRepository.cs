using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for EquipmentRepository.
	/// </summary>
	public interface IEquipmentRepository
	{
		/// <summary>
		/// Assigns asset code to equipment.
		/// </summary>
		/// <param name="equipmentId">Equipment ID</param>
		/// <param name="assetCode">Asset Code to assign to Equipment</param>
		/// <returns>SaveResult</returns>
		Task<Employees.Api.Models.SaveResult> AssignAssetCodeToEquipment(int equipmentId, string assetCode);

		/// <summary>
		/// Gets work orders for equipments.
		/// </summary>
		/// <param name="equipmentId">Equipment ID's</param>
		/// <returns>List of work orders</returns>
		Task<List<EquipmentWorkOrder>> GetWorkOrdersForEquipments(string equipmentId);

		/// <summary>
		/// Gets work orders history for equipments.
		/// </summary>
		/// <param name="equipmentId">Equipment ID's</param>
		/// <returns>List of work orders</returns>
		Task<List<EquipmentWorkOrder>> GetWorkOrdersHistoryForEquipments(string equipmentId);
	}
}
