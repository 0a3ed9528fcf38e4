/*
 * Client for WorkOrderTr records on the workordertr route. It looks records up by numeric id and
 * by display id, saves them, and posts dispatch and lease updates as JSON. Each list method
 * forwards an optional WoTrQuery and a CancellationToken to the typed GetAsync, with its own
 * action name: outstanding, scheduled, todispatch, escalated, toclose or search.
 */
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;
using System.Threading;
using Serilog;
using SerilogTimings.Extensions;
using Mellatra.Employees.Api.Client.Models;

namespace Mellatra.Employees.Api.Client
{
    public class WorkOrderTrService : GenericService<WorkOrderTr>
    {
        public WorkOrderTrService() : base("workordertr")
        {
        }

        public WorkOrderTr GetByID(int id, CancellationToken token = default)
        {
            var url = GetUrl("retrieve", id);
            return Get<WorkOrderTr>(url);
        }

        /// <summary>
        /// Maps a display id to the numeric id. The string is appended to the display/ path as
        /// given, and the int result can then be passed to GetByID.
        /// </summary>
        public int GetByDisplayID(string id, CancellationToken token = default)
        {
            var url = GetUrl("display/" + id);
            return Get<int>(url);
        }

        public Task<SaveResult> Save(WorkOrderTr wo)
        {
            return CreateAsync(wo);
        }

        public Task<SaveResult> AssignAndDispatch(DispatchArgs args)
        {
             // Posts the DispatchArgs as JSON to this route's assignanddispatch action.
             return SendJsonDataAsync<SaveResult>(GetUrl("assignanddispatch"), "POST", args);
        }

        public Task<SaveResult> UpdateLease(LeaseArgs args)
        {
            // LeaseArgs go as the JSON body of updatelease.
            return SendJsonDataAsync<SaveResult>(GetUrl("updatelease"), "POST", args);
        }

        public Task<SaveResult> ResetLease(int workOrderId)
        {
            // The work order id alone is the JSON body.
            return SendJsonDataAsync<SaveResult>(GetUrl("resetlease"), "POST", workOrderId);
        }

        public Task<SaveResult> UpdatePendingInvoice(int id)
        {
            // The id alone is the JSON body of updatependinginvoice.
            return SendJsonDataAsync<SaveResult>(GetUrl("updatependinginvoice"), "POST", id);
        }

        /// <summary>
        /// A null query passes through unchanged. The default token is CancellationToken.None,
        /// which never cancels.
        /// </summary>
        public Task<QueryResult<WorkOrderTr>> GetOutstandingListAsync(WoTrQuery query = null, CancellationToken token = new CancellationToken())
        {
            return GetAsync<WorkOrderTr>(query, "outstanding",token);
        }

        public Task<QueryResult<WorkOrderTr>> GetScheduledListAsync(WoTrQuery query = null, CancellationToken token = new CancellationToken())
        {
            return GetAsync<WorkOrderTr>(query, "scheduled", token);
        }

        public Task<QueryResult<WorkOrderTr>> GetToDispatchListAsync(WoTrQuery query = null, CancellationToken token = new CancellationToken())
        {
            return GetAsync<WorkOrderTr>(query, "todispatch", token);
        }
        public Task<QueryResult<WorkOrderTr>> GetEscalationListAsync(WoTrQuery query = null, CancellationToken token = new CancellationToken())
        {
            return GetAsync<WorkOrderTr>(query, "escalated", token);
        }

        public Task<QueryResult<WorkOrderTr>> GetCompletedListAsync(WoTrQuery query = null, CancellationToken token = new CancellationToken())
        {
            // The completed list maps to the toclose action.
            return GetAsync<WorkOrderTr>(query, "toclose", token);
        }

        /// <summary>
        /// Unlike the list methods, query has no default here, so callers must supply one.
        /// </summary>
        public Task<QueryResult<WorkOrderTr>> SearchAsync(WoTrQuery query, CancellationToken token = new CancellationToken())
        {
            return GetAsync<WorkOrderTr>(query, "search", token);
        }

        public DataSyncResult<WorkOrderTr> Sync(string hash)
        {
            // The hash is passed to the shared DataSync for WorkOrderTr records.
            return DataSync<WorkOrderTr>(hash);
        }
    }
}
