/*
 * Off is an alias of Unavailable, so both are 0 and compare equal.
 */
namespace Mellatra.Employees.Api.Client.v2Models.GeoDispatch
{
    public enum EmployeeStatus
    {
		Unavailable
		, Available
		, Break
		, Off = Unavailable
    }
}
