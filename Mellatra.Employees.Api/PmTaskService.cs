/*
 * Sync passes the caller's hash to the inherited DataSync and returns the task changes.
 */
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api
{
    public class PmTaskService : GenericService<PmTask>
    {
        public PmTaskService() : base("pmtasks")
        {
        }

        public DataSyncResult<PmTask> Sync(string hash)
        {
            return DataSync<PmTask>(hash);
        }
    }
}
