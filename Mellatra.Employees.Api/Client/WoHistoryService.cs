/*
 * Work order history client on wohistory. It lists entries for a work order, reads the time taken
 * for one as a decimal, saves entries through CreateAsync and syncs by hash.
 */
using System.Collections.Generic;
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
    public class WoHistoryService : GenericService<WoHistory>
    {
        public WoHistoryService() : base("wohistory")
        {

        }

        public Task<IEnumerable<WoHistory>> GetByWorkOrderAsync(int workOrderID)
        {
            string url = GetUrl("workorders", workOrderID);
            return GetAsync<IEnumerable<WoHistory>>(url);
        }

        public Task<decimal> GetWorkOrderTimeTaken(int workOrderID)
        {
            // GetAsync is asked for a plain decimal rather than a model type, with the work order
            // id in the timetaken path.
            var url = GetUrl("timetaken", workOrderID);
            return GetAsync<decimal>(url);
        }

        /// <summary>
        /// Save only forwards to CreateAsync, so its SaveResult is the base create call's result.
        /// </summary>
        public Task<SaveResult> Save(WoHistory history)
        {
            return CreateAsync(history);

        }

        public DataSyncResult<WoHistory> Sync(string hash)
        {
            return DataSync<WoHistory>(hash);
        }

    }
}
