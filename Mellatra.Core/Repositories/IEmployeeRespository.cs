using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.SearchViews;
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for EmployeeRepository
	/// You should be using this repository to:
	/// 1. Execute server call to retrieve employee information,
	///		such as Report To, Assignment Pool, Cost Center
	/// 2. Retrieve list of employee/users for assigning work order
	/// </summary>
	public interface IEmployeeRespository
	{
		/// <summary>
		/// Gets the list of employees based on the given search arguments
		/// </summary>
		/// <param name="view">EmployeeDirectorySearchView</param>
		/// <returns>list of employeesviews</returns>
		Task<QueryResult<EmployeeDirectoryView>> SearchDirectory(DirectorySearchView view);

		/// <summary>
		/// Gets Employee by id
		/// </summary>
		/// <param name="id">id of the employee/user</param>
		/// <returns>Employee</returns>
		Task<Employee> GetByID(int id);

		/// <summary>
		/// Gets the full list of employees for asssignment of work order
		/// </summary>
		Task<AssignableList> GetAssignableForModule(int propertyID, Module module);

		/// <summary>
		/// Gets the full list of Trf employees for asssignment of work order
		/// </summary>
		Task<AssignableList> GetAssignableForTr(int propertyID);

		/// <summary>
		/// Gets the full list of Pm employees for asssignment of work order
		/// </summary>
		Task<AssignableList> GetAssignableForPm(int propertyID);
	}
}
