using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.ViewModels
{
	/// <summary>
	/// The billing rules about leases, numbered as <see cref="BillingRuleType"/>.
	/// </summary>
	public enum RULE_TYPE
	{
		/// <summary>
		/// The values are cast from BillingRuleType, so they follow its numbers.
		/// </summary>
		LEASE_MISSING = (int)BillingRuleType.MissingLease,
		LEASE_INACTIVE = (int)BillingRuleType.InactiveLease
	}
}
