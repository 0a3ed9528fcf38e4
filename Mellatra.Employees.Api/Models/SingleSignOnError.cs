/*
 * NoError is 0, so an unset value reads as no error.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum SingleSignOnError
	{
		NoError = 0
		, NoAccount = 1
		, NonSSOAccount = 2
		, InactiveUser = 3
	}
}
