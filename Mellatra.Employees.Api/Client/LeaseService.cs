/*
 * Reads one Lease asynchronously from the lease route's retrieve action, addressed by id.
 */
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;
namespace Mellatra.Employees.Api.Client
{
    public class LeaseService : GenericService<Lease>
    {
        public LeaseService() : base("lease")
        {

        }

       public Task<Lease> GetLease(int leaseId)
        {
            var url = GetUrl("retrieve", leaseId);
            return GetAsync<Lease>(url);
        }
    }
}
