/*
 * Declares a single callback that hands the chosen EquipmentWorkOrder to its listener.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.AssetTag
{
	public interface IListenWoSelection
	{
		void OnWoSelected(EquipmentWorkOrder equipmentWorkOrder);
	}
}
