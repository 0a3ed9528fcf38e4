/*
 * Sync returns the changes for a hash through DataSync, and the history lookup returns a task for
 * one gauge's readings.
 */
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api
{
    public class GaugeReadingService : GenericService<GaugeReading>
    {
        public GaugeReadingService() : base("gaugereadings")
        {
        }

        public DataSyncResult<GaugeReading> Sync(string hash)
        {
            return DataSync<GaugeReading>(hash);
        }

        public Task<IEnumerable<GaugeReading>> GetReadingsbyGuageId(int gaugeId)
        {
            // The gauge id goes into the action text before GetUrl, so id 42 becomes the action
            // "history?gaugeid=42".
            var url = GetUrl("history?gaugeid=" + gaugeId);
            return GetAsync<IEnumerable<GaugeReading>>(url);
        }
    }
}
