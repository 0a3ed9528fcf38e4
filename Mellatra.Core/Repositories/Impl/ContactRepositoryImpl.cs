/*
 * Wraps ContactService calls in tasks for the UI layer. GetByTenant and SearchContact block on the
 * service's async calls with WaitResult inside the worker, and GetByID maps the service contact
 * onto a ContactView.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Mellatra.Core.Services;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using Mellatra.Employees.Api.Client;

namespace Mellatra.Core.Repositories.Impl
{
	/// <summary>
	/// Contact repository implementation
	/// </summary>
	public class ContactRepositoryImpl : IContactRepository
	{
		public Task<IEnumerable<GenericListView>> GetByTenant(
			int tenantID)
		{
			return Task<IEnumerable<GenericListView>>.Factory.StartNew(() => { 
				// The tenant's contacts are reduced to ID/Name pairs; Select is deferred, so the
				// projection runs when the caller enumerates the sequence.
				return RemoteFactory.Create<ContactService>().GetByTenantAsync(tenantID).WaitResult().Select( x => new GenericListView() { ID = x.ID, Name = x.Name});
			});
		}

		public Task<QueryResult<Contact>> SearchContact(
			DirectorySearchArgs args)
		{
			return Task<QueryResult<Contact>>.Factory.StartNew (() => {
				return RemoteFactory.Create<ContactService>().SearchContact(args).WaitResult();
			});
		}

		public Task<ContactView> GetByID(int contactId)
		{
			return Task<ContactView>.Factory.StartNew(() => { 
				var contact = RemoteFactory.Create<ContactService>().GetByID(contactId);
				// Fields are copied one by one, so a field added to the contact must also be added
				// here to reach the view.
				return new ContactView() { 
					ID = contact.ID,
					Name = contact.Name,
					TenantID = contact.TenantID,
					TenantName = contact.TenantName,
					Email = contact.Email,
					Phone = contact.Phone,
					EmergencyEmail = contact.EmergencyEmail,
					EmergencyPhone1 = contact.EmergencyPhone1,
					EmergencyPhone2 = contact.EmergencyPhone2,
					EmergencySms = contact.EmergencySms,
					PropertyName = contact.PropertyName,
					BuildingName = contact.BuildingName,
					Floor = contact.Floor,
					Suite = contact.Suite,
					Title = contact.Title,
					ExternalCode = contact.ExternalCode
				};
			});
		}
	}
}
