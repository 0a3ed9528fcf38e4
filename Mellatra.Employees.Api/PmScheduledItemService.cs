/*
 * Sync hands the caller's hash to the inherited DataSync and returns the creates, updates and
 * deleted ids for scheduled items.
 */
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api
{
    public class PmScheduledItemService : GenericService<PmScheduledItem>
    {
        public PmScheduledItemService() : base("pmscheduleditems")
        {
        }

        public DataSyncResult<PmScheduledItem> Sync(string hash)
        {
            return DataSync<PmScheduledItem>(hash);
        }
    }
}
