/*
 * Service for the "buildings" route that adds a Sync method built on DataSync.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client
{
	public class BuildingService : GenericService<Building>
	{
		public BuildingService() : base("buildings") { }

        public DataSyncResult<Building> Sync(string hash)
        {
            return DataSync<Building>(hash);
        }
    }
}
