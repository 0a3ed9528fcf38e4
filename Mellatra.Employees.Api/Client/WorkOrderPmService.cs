/*
 * Client for the workorderpm route. It syncs WorkOrderPm records and posts completion, child
 * updates, dispatch and action payloads as JSON. It reads trades and equipment, and looks up
 * equipment by asset code. It derives from AbstractService directly, so every call names its own
 * result type. Most calls return tasks from GetAsync or SendJsonDataAsync. The impairment-status
 * read instead downloads a string with a WebClient on a pool thread and converts it with ToObject.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Mellatra.Employees.Api.Models;
using Serilog;
using SerilogTimings.Extensions;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
    public class WorkOrderPmService : AbstractService
    {
        public WorkOrderPmService() : base("workorderpm")
        {
        }

        public DataSyncResult<WorkOrderPm> Sync(string hash)
        {
            return DataSync<WorkOrderPm>(hash);
        }

        public Task<SaveResult> Complete(WoPmComplete wo)
        {
            return SendJsonDataAsync<SaveResult>(GetUrl("complete"), "POST", wo);
        }

        public Task<SaveResult> UpdateChildren(WoPmUpdate wo)
        {
            return SendJsonDataAsync<SaveResult>(GetUrl("updateTasksItemsGauges"), "POST", wo);
        }

        public Task<IEnumerable<Trade>> GetTrades()
        {
            string url = GetUrl("trades");
            return GetAsync<IEnumerable<Trade>>(url);
        }

        public Task<IEnumerable<Equipment>> GetEquipments(int buildingId)
        {
            var url = GetUrl("equipments", buildingId);
            return GetAsync<IEnumerable<Equipment>>(url);
        }

        public Task<EquipmentSearchResult> SearchEquipments(EquipmentSearchParameters parameters)
        {
            // Uses the same equipments action as GetEquipments, but without an id, and as a POST
            // with the search parameters as the JSON body.
            var url = GetUrl("equipments");
            return SendJsonDataAsync<EquipmentSearchResult>(url, "POST", parameters);
        }

        public Task<AssetCodeSearchResult> GetEquipmentForAssetTag(string assetTag)
        {
            // The tag is encoded because it sits in the query string. For example, "A 1/2" becomes
            // "A+1%2F2".
            string assetCode = WebUtility.UrlEncode(assetTag);
            var url = GetUrl($"equipmentforassetcode?assetCode={assetCode}");
            return GetAsync<AssetCodeSearchResult>(url);
        }

        public Task<IEnumerable<EquipmentReference>> GetEquipmentReferences(int woId)
        {
            // woId here is the path id of the references action.
            var url = GetUrl("references", woId);
            return GetAsync<IEnumerable<EquipmentReference>>(url);
        }

        public Task<Equipment> GetEquipmentById(int equipmentId)
        {
            var url = GetUrl("retrieve", equipmentId);
            return GetAsync<Equipment>(url);
        }

        public Task<ImpairmentStatusArgs> GetImpairmentTaskStatus(int taskId)
        {
            // The WebClient is created per call and disposed after the string is read. ToObject
            // then turns the text into ImpairmentStatusArgs inside the task.
            return Task<ImpairmentStatusArgs>.Factory.StartNew(() =>
            {
                using (var webClient = CreateWebClient())
                {
                    string url = GetUrl("impairmentstatus", taskId);
                    string data = webClient.DownloadString(url);

                    return ToObject<ImpairmentStatusArgs>(data);
                }
            });
        }

        public Task<ImpairmentStatusResult> PerformImpairmentTimerAction(int pmTaskId, ImpairmentTimerAction action)
        {
            // The enum member name, lower-cased, goes in front of "impairmenttimer/", and the task
            // id follows. For example, a member named Xyz with task 42 posts to
            // xyzimpairmenttimer/42.
            string function = action.ToString().ToLower();
            // The POST carries null as its JSON payload; the action and the id live entirely in
            // the path.
            return SendJsonDataAsync<ImpairmentStatusResult>(GetUrl($"{function}impairmenttimer/{pmTaskId}"), "POST", null);
        }

        public Task<SaveResult> Save(WorkOrderPm wo)
        {
            return CreateAsync(wo);
        }

        /// <summary>
        /// Awaiting here just returns the send result; exceptions still reach callers through the
        /// returned task.
        /// </summary>
        public async Task<SaveResult> AssignDispatch(DispatchArgs args)
        {
            return await SendJsonDataAsync<SaveResult>(GetUrl("assignanddispatch"), "POST", args);
        }

        public async Task<SaveResult> AssignWODispatch(DispatchArgs args)
        {
            // Takes the same DispatchArgs as AssignDispatch but posts them to assignwoanddispatch
            // instead.
            return await SendJsonDataAsync<SaveResult>(GetUrl("assignwoanddispatch"), "POST", args);
        }

        public async Task<SaveResult> SaveAction(WoPmActionArgs args)
        {
            return await SendJsonDataAsync<SaveResult>(GetUrl("saveaction"), "POST", args);
        }
    }
}
