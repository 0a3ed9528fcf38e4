/*
 * Service list client. It builds the services action URL under the service route, appends the
 * ServiceQuery's query string and fetches the list asynchronously.
 */
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
    public class ServiceService : GenericService<Service>
    {
        public ServiceService() : base("service")
        {            
        }

        public Task<IEnumerable<Service>> Get(ServiceQuery query)
        {
            string endpoint = GetUrl("services", null);
            // query must not be null, because ToQueryString is called on it directly.
            endpoint += query.ToQueryString();
            return GetAsync<IEnumerable<Service>>(endpoint);
        }
    }
}
