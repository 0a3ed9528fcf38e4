/*
 * Role codes are neither contiguous nor in declaration order: CoiAdmin is 8 though declared after
 * ThirdPartyVendor (12), and no member uses 3.
 */
namespace Mellatra.Employees.Api.Models
{
	public enum EmployeeRole
	{
		None = 0
		, Administrator = 1
		, Trade = 2
		, Manager = 4
		, AccountingAdmin = 5
		, CustomerService = 6
		, SecurityGuard = 7
		,EmployeeAdmin = 9
		,CorporateAdmin = 10
		, PmCorpTaskAdmin = 11

		, ThirdPartyVendor = 12
		, CoiAdmin = 8

		, All = 13
		, Sales = 14
		, Leasing = 15
		, ResidentServices = 16
		, ResidentSupport = 17
	}
}
