/*
 * Loads a property's request types from the remote RequestTypeService on a background task and
 * maps each one to a GenericListView, using its Description as the Name.
 */
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Client;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories.Impl
{
	public class RequestTypeRepositoryImpl : IRequestTypeRepository
	{
		public Task<IEnumerable<GenericListView>> GetByProperty(int propertyID)
		{
			return Task<IEnumerable<GenericListView>>.Factory.StartNew(() =>
				RemoteFactory.Create<RequestTypeService>()
					.GetByPropertyAsync(propertyID)
					.WaitResult()
					.Select(x => new GenericListView() { ID = x.ID, Name = x.Description })
			);
		}
	}
}
