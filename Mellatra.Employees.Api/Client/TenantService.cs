/*
 * Tenant client on the tenants route. It offers blocking lookups by id and by location filter, an
 * async listing per property, and a paged search through the typed GetAsync with a search action.
 * It also offers hash-based Sync.
 */
using System.Collections.Generic;
using Mellatra.Employees.Api.Models;
using Mellatra.Employees.Api.Client.Models;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
    public class TenantService : GenericService<Tenant>
    {
        public TenantService() : base("tenants")
        {

        }

        public Task<IEnumerable<Tenant>> GetByPropertyAsync(int propertyID)
        {
            string url = GetUrl("properties", propertyID);
            return GetAsync<IEnumerable<Tenant>>(url);
        }

        public Tenant GetByID(int tenantId)
        {
            string url = GetUrl("retrieve", tenantId);
            return Get<Tenant>(url);
        }

        /// <summary>
        /// DirectorySearchArgs serves as the query and "search" as the action. The result is a
        /// QueryResult page of tenants.
        /// </summary>
        public Task<QueryResult<Tenant>> SearchTenant(DirectorySearchArgs args)
        {
            return GetAsync<Tenant>(args, "search");
        }

        public DataSyncResult<Tenant> Sync(string hash)
        {
            return DataSync<Tenant>(hash);
        }

        public IEnumerable<Tenant> GetTenantsByLocation(TenantFilterArgs args)
        {
            string url = GetUrl("locations");
            // The "?" is inserted here, between the locations path and the filter's query string.
            url = url + "?" + args.ToQueryString();
            return Get<IEnumerable<Tenant>>(url);
        }                                       
    }
}
