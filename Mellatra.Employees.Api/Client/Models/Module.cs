/*
 * Module codes used as a filter value; None is 0 and is left out of TenantFilterArgs query
 * strings.
 */
namespace Mellatra.Employees.Api.Client.Models
{
	public enum Module
	{
		None = 0
		, TR = 1
		, PM = 2
		, Communication = 3
		, Emergency = 4
	}
}
