using System.Collections.Generic;
using System.Threading.Tasks;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for LeaseRepository.
	/// </summary>
	public interface ILeaseRepository
	{
		/// <summary>
		/// Gets the leases of a tenant.
		/// </summary>
		/// <param name="tenantId">The tenant ID</param>
		Task<IEnumerable<Lease>> GetLeasesByTenant(int tenantId);
	}
}
