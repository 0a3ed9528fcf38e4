using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for PmScheduledItemRepository.
	/// You should be using this repository to:
	/// 1. Execute server call to retrieve pm scheduled item information via a work order.
	/// 2. Execute server call to update pm scheduled item information.
	/// </summary>
	public interface IPmScheduledItemRepository
	{
		/// <summary>
		/// Gets preventative maintenance scheduled items that are associated with the work order.
		/// </summary>
		/// <param name="workOrderID">WorkOrder ID</param>
		/// <returns>List of scheduled items.</returns>
		Task<IEnumerable<PmScheduledItem>> GetByWorkOrder(int workOrderID);

		/// <summary>
		/// Updates the given pm scheduled items. Because the parameter is params, callers may pass
		/// one item, several, or an array. Unlike most updates here, it returns no SaveResult.
		/// </summary>
		Task Update(params PmScheduledItem[] items);
	}
}
