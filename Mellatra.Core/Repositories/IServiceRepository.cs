using Mellatra.Core.ViewModels.Tr;
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for ServiceRepository.
	/// </summary>
	public interface IServiceRepository
	{
		/// <summary>
		/// Retrieve SubTypes and Services with an initial service set via the ServiceQuery.
		/// </summary>
		/// <param name="query">ServiceQuery</param>
		/// <returns>ServicePickerView</returns>
		Task<ServicePickerView> GetServices(ServiceQuery query);
	}
}
