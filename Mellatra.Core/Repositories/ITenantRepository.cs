using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for TenantRepository.
	/// You should be using this repository to:
	/// 1. Retrieve lookup information for tenants
	/// </summary>
	public interface ITenantRepository
	{
		/// <summary>
		/// Gets list of tenants based on the propertyID
		/// </summary>
		/// <returns>List of Generic List Item of tenants</returns>
		Task<IEnumerable<GenericListView>> GetByProperty(int propertyID);

		/// <summary>
		/// Gets list of tenants based on the keyword
		/// </summary>
		/// <returns>DirectorySearchArgs and Tenant with total count and result</returns>
		Task<QueryResult<Tenant>> SearchTenant(DirectorySearchArgs args);

		/// <summary>
		/// Gets information about tenant based on the tenantId
		/// </summary>
		/// <returns>TenantViewModel</returns>
		Task<TenantView> GetByID(int tenantId);

		/// <summary>
		/// Gets the lists of tenant based on the property id and selected building and floor
		/// </summary>
		/// <returns>List of GenericListView</returns>
		Task<IEnumerable<GenericListView>> GetByPropertyBuildingFloor(int propertyId, int buildingId = 0, int areaId = 0);
	}
}
