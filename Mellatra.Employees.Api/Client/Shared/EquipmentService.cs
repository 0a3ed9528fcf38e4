using Mellatra.Employees.Api.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client.Shared
{
    /// <summary>
    /// Service for <see cref="Equipment"/>
    /// </summary>
    public class EquipmentService : AbstractService
    {
        /// <summary>
        /// The "equipment" name given here is passed to the base service; each call below hands
        /// GetUrl only the path after it.
        /// </summary>
        public EquipmentService() : base("equipment") { }


        /// <summary>
        /// Assigns an Asset Code to an Equipment
        /// </summary>
        /// <param name="equipmentAssetCode"></param>
        /// <returns></returns>
        public Task<SaveResult> AssignAssetCodeToEquipment(EquipmentAssetCode equipmentAssetCode)
        {
            var url = GetUrl("assignassetcode");

            // Sends the asset code object as the POST body and returns the server's SaveResult as
            // is.
            return this.SendJsonDataAsync<SaveResult>(GetUrl("assignassetcode"), "POST", equipmentAssetCode);
        }


        /// <summary>
        /// Retrieves the work orders for a particular equipment
        /// </summary>
        /// <param name="equipmentId">equipment id</param>
        /// <returns></returns>
        public Task<List<EquipmentWorkOrder>> GetWorkOrdersForEquipments(string equipmentId)
        {
            // The id string is placed into the query exactly as given, with no escaping, so it
            // must already be safe inside a URL.
            var url = GetUrl($"workorders?equipmentId={equipmentId}");
            return this.GetAsync<List<EquipmentWorkOrder>>(url);
        }


        /// <summary>
        /// Retrieves the work orders history for a particular equipment
        /// </summary>
        /// <param name="equipmentId">Equipment id</param>
        /// <returns>List of <see cref="EquipmentWorkOrder"/></returns>
        public Task<List<EquipmentWorkOrder>> GetWorkOrdersHistoryForEquipment(string equipmentId)
        {
            // Same query shape as the work order list, but it calls the history endpoint; both
            // calls return EquipmentWorkOrder items.
            var url = GetUrl($"workhistory?equipmentId={equipmentId}");
            return this.GetAsync<List<EquipmentWorkOrder>>(url);
        }


        public Task<List<EquipmentAttachment>> GetAttachmentsByEquipment(int equipmentId)
        {
            // Attachments and gauges take a numeric equipment id, while the work order calls take
            // a string id.
            var url = GetUrl("attachments?equipmentId=" + equipmentId.ToString());
            return this.GetAsync<List<EquipmentAttachment>>(url);
        }


        /// <summary>
        /// Retrieves list of GaugeReading which are all active for an equipment form the server
        /// </summary>
        /// <returns>list of GaugeReading which are all active</returns>
        public Task<List<GaugeReading>> GetGaugesForEquipment(int equipmentId)
        {
            var url = GetUrl("gauges?equipmentId=" + equipmentId.ToString());
            return this.GetAsync<List<GaugeReading>>(url);
        }
    }
}
