/*
 * Vendor client on the vendors route. It offers a blocking lookup by id through retrieve, an async
 * directory search with the search action, and hash-based Sync.
 */
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
    public class VendorService : GenericService<Vendor>
    {
        public VendorService() : base("vendors")
        {

        }

        public Vendor GetByID(int vendorId)
        {
            string url = GetUrl("retrieve", vendorId);
            return Get<Vendor>(url);
        }

        /// <summary>
        /// Uses the same search pattern as tenants: the args act as the query and "search" is the
        /// action.
        /// </summary>
        public Task<QueryResult<Vendor>> SearchVendor(DirectorySearchArgs args)
        {
            return GetAsync<Vendor>(args,"search");
        }


        public DataSyncResult<Vendor> Sync(string hash)
        {
            return DataSync<Vendor>(hash);
        }

    }
}
