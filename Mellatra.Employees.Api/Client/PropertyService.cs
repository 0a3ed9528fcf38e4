/*
 * Property client on the property route. It adds only hash-based Sync; list queries come from
 * GenericService<Property>.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client
{
    public class PropertyService : GenericService<Property>
    {
        public PropertyService(): base("property")
        {
            
        }

        public DataSyncResult<Property> Sync(string hash)
        {
            return DataSync<Property>(hash);
        }
    }
}
