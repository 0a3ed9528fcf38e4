/*
 * Kinds of billing rule checks; three members alias others, e.g. NoCharges equals BillableNoCharge
 * (5), so a value-to-name lookup may return either name.
 */
namespace Mellatra.Employees.Api.Models
{
    public enum BillingRuleType
    {
		None = 0
		, MissingLease = 1
		, InactiveLease = 2
		, DifferentCharge = 3
		, DifferentBillable = 4
		, BillableNoCharge = 5
		, BillableNonBillableRT = 6
		, NonBillableCharge = 7
		, MissingRevenueCode = 8
		, MissingCostCode = 9
		, DifferentDollarValue = DifferentCharge
		, NoCharges = BillableNoCharge
		, NonBillableForRequestType = BillableNonBillableRT
		, DifferentMarkupPct = 10
		, DifferentTaxability = 11
    }
}
