#region

using System.Collections.Generic;
using System.Threading.Tasks;
using Mellatra.Core.ViewModels;

#endregion

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for RequestType.
	/// </summary>
	public interface IRequestTypeRepository
	{
		/// <summary>
		/// Gets the Request Type by the property id.
		/// </summary>
		/// <returns>List of Generic List Data</returns>
		Task<IEnumerable<GenericListView>> GetByProperty(int propertyID);
	}
}
