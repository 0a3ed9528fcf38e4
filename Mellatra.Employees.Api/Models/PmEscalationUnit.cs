/*
 * Days aliases Day (2); no member is 0, so the default value is unnamed.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum PmEscalationUnit
	{
		Hour = 1
		, Day = 2
		, Days = Day
	}
}
