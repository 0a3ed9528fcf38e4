/*
 * Message client on the messages route. It lists messages for a work order with an optional query,
 * syncs by hash, and creates messages through the inherited Create.
 */
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
    public class MessageService : GenericService<Message>
    {
        public MessageService(): base("messages")
        {
        }

        public Task<IEnumerable<Message>> GetByWorkOrderAsync(int workOrderID, Query query = null)
        {

            // The work order id is folded into the action string and null is passed as the id. Any
            // query string is appended directly after that path.
            string url = GetUrl("workorder/" + workOrderID,null);
            if(query != null)
            {
                url += query.ToQueryString();
            }
         
            return GetAsync<IEnumerable<Message>>(url);
        }

        public DataSyncResult<Message> Sync(string hash)
        {
            return DataSync<Message>(hash);
        }

        /// <summary>
        /// "new" hides the base Create only when the static type is MessageService; a base-typed
        /// reference still reaches the base method.
        /// </summary>
        public new SaveResult Create(Message message)
        {
            return base.Create(message);
        }
    }
}
