/*
 * Reads and writes work order services, tenant lease counts and leases over a remote HTTP API,
 * building each relative route from an integer id. Most calls go through an HTTP service resolved
 * lazily from the Mvx container. GetLease instead creates a lease client through RemoteFactory.
 * Save, SaveNotBillable and Delete each run inside a timed log operation tagged with the online
 * state, and log errors when the server reports failure. Save validates locally and posts only
 * when validation passes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mellatra.Core.Services;
using Serilog;
using Cirrious.CrossCore;

using Api = Mellatra.Employees.Api.Models;

namespace Mellatra.Core.Repositories.Impl {
    public class WorkOrderServiceRepositoryImpl : IWorkOrderServiceRepository {
        protected ILogger _log;
        /// <summary>
        /// Created on first access and cached in _log; every entry carries a ClazzName property.
        /// </summary>
        protected ILogger Log { get { return _log = _log ?? Serilog.Log.ForContext("ClazzName", "WorkOrderServiceRepository"); } }

        private IHttpService httpService;
        /// <summary>
        /// Resolved on first use and reused after that, so the Mvx container must be set up before
        /// any call reaches this property.
        /// </summary>
        public IHttpService HttpService { get { return this.httpService = this.httpService ?? Cirrious.CrossCore.Mvx.Resolve<IHttpService>(); } }

        public Task<IEnumerable<Api.WorkOrderService>> GetByWorkOrder(int workorderId) {
            return HttpService.Get<IEnumerable<Api.WorkOrderService>>(string.Format("tr/wo/{0}/services", workorderId));
        }

        public Task<int> GetTenantLeaseCount(int tenantId) {
            return HttpService.Get<int>(string.Format("tenants/{0}/leasecount", tenantId));
        }

        public Task<IEnumerable<Api.Lease>> GetLeasesByTenant(int tenantId) {
            return HttpService.Get<IEnumerable<Api.Lease>>(string.Format("tenants/{0}/leases", tenantId));
        }

        public Task<Api.Lease> GetLease(int leaseId) {
           var service = RemoteFactory.Create<Mellatra.Employees.Api.Client.LeaseService>();

            return service.GetLease(leaseId);
        }

        public Task<int> GetServicesCount(int workorderId) { return HttpService.Get<int>(string.Format("tr/wo/{0}/services/count", workorderId)); }

        public async Task<SaveResult> Save(Api.WorkOrderService wos) {
            using (Log.BeginTimedOperation($"Save WosID={wos.ID} WoID={wos.WorkOrderID} Online={AppGlobal.IsOnline()}")) {
                // An invalid result is returned as-is, so an offline save or an overlong comment
                // never reaches the server.
                var r = Validate(wos);

                if (r.IsValid) {
                    var result = await HttpService.Post<Mellatra.Employees.Api.Client.v2Models.SaveResult>("tr/woservices", wos);

                    if (!result.Success) {
                        // On server failure, the local result is replaced by the converted server
                        // result, which has a null entity.
                        r = result.ToCoreResult(null);

                        Log.Error("Save Failed WosID={WosId} WoID={WorkOrderId} {Errors}", wos.ID, wos.WorkOrderID, r.Errors);
                    }
                }

                return r;
            }
        }

        public async Task<SaveResult> SaveNotBillable(int workOrderId) {
            using (Log.BeginTimedOperation($"SaveNotBillable WoID={workOrderId} Online={AppGlobal.IsOnline()}")) {
                // Starts as a result with no entity and is returned unchanged when the server
                // succeeds; the route is requested with GET.
                var r = new SaveResult(null);
                var result = await HttpService.Get<Mellatra.Employees.Api.Client.v2Models.SaveResult>(string.Format("tr/wo/{0}/marknonbillable", workOrderId));

                if (!result.Success) {
                    r = result.ToCoreResult(null);

                    Log.Error("SaveNotBillable Failed WoID={WorkOrderId} {Errors}", workOrderId, r.Errors);
                }

                return r;
            }
        }

        public async Task<Mellatra.Employees.Api.Client.v2Models.SaveResult> Delete(int wosId) {
            using (Log.BeginTimedOperation($"Delete WosID={wosId} Online={AppGlobal.IsOnline()}")) {
                // The server's v2 result is returned directly, with no conversion to the core
                // SaveResult.
                var result = await HttpService.Delete<Mellatra.Employees.Api.Client.v2Models.SaveResult>(string.Format("tr/woservices/{0}", wosId));

                if (!result.Success) {
                    Log.Error("Delete Failed WosID={WosId} {Errors}", wosId, result.Errors);
                }

                return result;
            }
        }

        public Task<Api.WorkOrderService> GetById(int woServiceId) {
            return HttpService.Get<Api.WorkOrderService>(string.Format("tr/woservices/{0}", woServiceId));
        }

        private SaveResult Validate(Api.WorkOrderService service) {
            var result = new SaveResult(service);

            // Only lengths over 1024 fail: 1025 characters adds an error, 1024 passes, and a null
            // comment is skipped.
            if (service.Comment != null && service.Comment.Length > 1024) {
                result.AddInvalid("Comment", AppGlobal.Resources.GetString("Comment_max_length_validation"));
            }

            // This check runs independently of the comment check, so one result can hold both
            // errors.
            if (!AppGlobal.IsOnline())
                result.AddInvalid("Online", AppGlobal.Resources.GetString("Action_perform_offline_error"));

            return result;
        }
    }
}
