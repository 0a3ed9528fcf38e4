using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for Contact Repository
	/// </summary>
	public interface IContactRepository
	{
		/// <summary>
		/// Gets list of contacts based on the tenantId
		/// </summary>
		/// <returns>List of GenericListItems of contacts</returns>
		Task<IEnumerable<GenericListView>> GetByTenant(int tenantID);

		/// <summary>
		/// Gets list of contacts based on the keyword
		/// </summary>
		/// <returns>DirectorySearchArgs and Contact with total count and result</returns>
		Task<QueryResult<Contact>> SearchContact(DirectorySearchArgs args);

		/// <summary>
		/// Gets information about contact based on the contactId
		/// </summary>
		/// <returns>ContactViewModel</returns>
		Task<ContactView> GetByID(int contactId);
	}
}
