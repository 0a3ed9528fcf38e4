/*
 * Fetches one tenant's leases straight from the server through the injected HTTP service, handing
 * back the request's task unawaited so the caller awaits it; nothing is stored locally.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mellatra.Core.Services;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.Sql;

namespace Mellatra.Core.Repositories.Impl
{
    public class LeaseRepositoryImpl: ILeaseRepository
    {
        private readonly IHttpService httpService;

        public LeaseRepositoryImpl(IHttpService httpService)
        {
            this.httpService = httpService;
        }

        public Task<IEnumerable<Lease>> GetLeasesByTenant(int tenantId)
        {
            return httpService.Get<IEnumerable<Lease>>($"leases/tenant/{tenantId}");
        }


    }
}
