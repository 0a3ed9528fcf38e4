/*
 * Wraps the communications endpoints on top of GenericService. Each read method builds a URL with
 * the inherited GetUrl from an action name and, where given, an id. It then fetches and
 * deserializes the response with the inherited Get. The two recipient lists instead use the Get
 * overload that takes a Query and returns a QueryResult. Save is the only asynchronous call and
 * passes the communication to CreateAsync. The methods share no state beyond what the base class
 * holds.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Mellatra.Employees.Api
{
    using Models;
    using Client;

    public class CommunicationService : GenericService<Communication>
    {
        public CommunicationService() : base("communications")
        {
        }

        public Communication GetByID(int communicationId)
        {
            string url = GetUrl("retrieve", communicationId);
            return Get<Communication>(url);
        }

        public IEnumerable<CommunicationType> GetTypes()
        {
            string url = GetUrl("communicationTypes");
            return Get<IEnumerable<CommunicationType>>(url);
        }

        public IEnumerable<CommunicationTemplate> GetTemplates(CommunicationTemplateQuery query)
        {
            string url = GetUrl("templatelist");
            // The query string is added after GetUrl: it holds whatever the base Query part
            // yields, and for a CommunicationTemplateQuery with TypeID 3 it ends with "&typeid=3";
            // a null query throws here when ToQueryString is called.
            url += "?" + query.ToQueryString();
            return Get<IEnumerable<CommunicationTemplate>>(url);
        }

        public CommunicationTemplate GetTemplateById(int id)
        {
            string url = GetUrl("template", id);
            return Get<CommunicationTemplate>(url);
        }

        public CommunicationStatistics GetStatisticsById(int id)
        {
            string url = GetUrl("statistics", id);
            return Get<CommunicationStatistics>(url);
        }

        /// <summary>
        /// The action defaults to "contactlist", and a caller may pass another action name to run
        /// the same paged lookup.
        /// </summary>
        public QueryResult<ContactRecipient> GetContactRecipientList(Query query, string action = "contactlist")
        {
            return Get<ContactRecipient>(query, action);
        }

        public QueryResult<EmployeeRecipient> GetEmployeeRecipientList(Query query, string action = "employeelist")
        {
            return Get<EmployeeRecipient>(query, action);
        }

        public ContactRecipient GetContactRecipient(int recipientId)
        {
            string url = GetUrl("contact", recipientId);
            return Get<ContactRecipient>(url);
        }

        public EmployeeRecipient GetEmployeeRecipient(int recipientId)
        {
            string url = GetUrl("employee", recipientId);
            return Get<EmployeeRecipient>(url);
        }

        public RecipientCounts GetRecipientCounts(int communicationId)
        {
            string url = GetUrl("recipientcounts", communicationId);
            return Get<RecipientCounts>(url);
        }

        public Task<SaveResult> Save(Communication comm)
        {
            return CreateAsync(comm);
        }

    }
}
