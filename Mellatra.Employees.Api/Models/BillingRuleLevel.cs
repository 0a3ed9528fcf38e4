/*
 * Severity of a billing rule result, from None (0) through Warning to Error.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum BillingRuleLevel
	{
		None = 0
		, Warning = 1
		, Error = 2
	}
}
