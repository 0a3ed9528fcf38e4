/*
 * Service for the "employees" route that adds a Sync method built on DataSync.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Employees.Api.Client
{
	public class EmployeeService : GenericService<Employee>
	{
		public EmployeeService() : base("employees") { }

		public DataSyncResult<Employee> Sync(string hash)
		{
			return DataSync<Employee>(hash);
		}
	}
}
