/*
 * Declares work counters: per-list counts for the user's own work and for managers, plus a total,
 * each optionally limited to one property and cancellable. It also counts unsynchronised items.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
    public interface ICommonRepository
    {
        Task<IDictionary<WoListType, int>> GetMyWorkCounts(int? propertyID = null, CancellationToken cancelToken = default(CancellationToken));
        Task<IDictionary<WoListType, int>> GetManagerCounts(int? propertyID = null, CancellationToken cancelToken = default(CancellationToken));
        Task<int> GetMyWorkTotal(int? propertyID = null, CancellationToken cancelToken = default(CancellationToken));
		Task<int> GetUnsynchronizedCount();
	}
}
