/*
 * Request type client on requesttypes. It lists the types for one property through the properties
 * action and that property's id. It also offers hash-based Sync alongside the inherited typed Get.
 */
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
    public class RequestTypeService : GenericService<RequestType>
    {
        public RequestTypeService() : base("requesttypes")
        {   
        }

        public Task<IEnumerable<RequestType>> GetByPropertyAsync(int propertyID)
        {
            string url = GetUrl("properties", propertyID);
            return GetAsync<IEnumerable<RequestType>>(url);
        }
       
        public DataSyncResult<RequestType> Sync(string hash)
        {
            return DataSync<RequestType>(hash);
        }
    }
}
