/*
 * Read aliases ReadOnly, so both are 1; Hidden is 0 and therefore the default.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum FeatureAccessLevel
	{
		Hidden = 0
		, ReadOnly = 1
		, Edit = 2
		, AddDelete = 3
		, Read = ReadOnly
		, Normal = 4
		, AllowOnlyTasks = 5
		, AllowToAccess = 6
	}
}
