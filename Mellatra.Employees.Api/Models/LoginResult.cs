/*
 * Login outcome codes; each upper-case member aliases its mixed-case twin, e.g. PASSWORD_EXPIRED
 * equals PasswordExpired (2), while Success and both external provider codes have none.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum LoginResultCode
	{
		Failed = 0
		, Success = 1
		, PasswordExpired = 2
		, MobileAccessDenied = 3
		, InactiveAccount = 4
		, UpgradeRequired = 5
		, ExternalProviderRequired = 6
		, ExternalProviderNotRequired = 7
		, FAILED = Failed
		, PASSWORD_EXPIRED = PasswordExpired
		, MOBILE_ACCESS_DENIED = MobileAccessDenied
		, INACTIVE_ACCOUNT = InactiveAccount
		, UPGRADE_REQUIRED = UpgradeRequired
	}
}
