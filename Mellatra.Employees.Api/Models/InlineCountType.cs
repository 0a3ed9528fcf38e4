/*
 * AllPages aliases All, so both are 1; None is 0.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum InlineCountType
	{
		None = 0
		, All = 1
		, Only = 2
		, AllPages = All
	}
}
