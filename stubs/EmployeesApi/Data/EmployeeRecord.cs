// Stands in for the remote Employees API server: an employee, the properties it works at and its account.
using System.Collections.Generic;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Stubs.EmployeesApi.Data
{
	public class EmployeeRecord
	{
		public Employee Employee { get; set; }
		public List<int> PropertyIDs { get; set; } = new List<int>();
		public Account Account { get; set; }

		public int ID => Employee.ID;
		public string FullName => (Employee.FirstName + " " + Employee.LastName).Trim();
	}
}
