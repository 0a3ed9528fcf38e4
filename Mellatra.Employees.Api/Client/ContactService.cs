/*
 * Service for the "contacts" route that adds lookups by tenant and by id, a search, and a
 * hash-based Sync.
 */
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api.Client
{
	public class ContactService : GenericService<Contact>
	{
		public ContactService() : base("contacts") { }
		public Task<IEnumerable<Contact>> GetByTenantAsync(int tenantID)
		{
			// Produces root/contacts/tenants/{tenantID}, whose response is parsed as a contact
			// list.
			string url = GetUrl("tenants", tenantID);
			return GetAsync<IEnumerable<Contact>>(url);
		}

		public Contact GetByID( int contactId)
		{
			var url = GetUrl("retrieve", contactId);
			return Get<Contact>(url);
		}

		public Task<QueryResult<Contact>> SearchContact(DirectorySearchArgs args)
		{
			// The args are used as the Query, whose query string is appended to
			// root/contacts/search.
			return GetAsync<Contact>(args, "search");
		}

		public DataSyncResult<Contact> Sync(string hash)
		{
			return DataSync<Contact>(hash);
		}
	}
}
