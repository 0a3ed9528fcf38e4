/*
 * None is 5 rather than 0, so default(Frequency) is 0, which no member names.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum Frequency
	{
		Daily = 1
		, Weekly = 2
		, Monthly = 3
		, Yearly = 4
		, None = 5
	}
}
