/*
 * Service for the "areas" route that adds a Sync method built on DataSync.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client
{
    public class AreaService : GenericService<Area>
    {
        public AreaService() : base("areas") { }

        public DataSyncResult<Area> Sync(string hash)
        {
            return DataSync<Area>(hash);
        }
    }
}
