/*
 * One service line on a work order. It holds the charged labour, material, admin and markup
 * amounts with their tax amounts. Next to them sit the Service* fields, which match Service's
 * amounts and tax rates. Four BillingRuleLevel fields give levels named DifferentCharge,
 * DifferentBillable, BillableNoCharge and BillableNonBillableRT.
 */
namespace Mellatra.Employees.Api.Models
{
    public class WorkOrderService
    {
        public int ID { get; set; }
        public int WorkOrderID { get; set; }
        public int ServiceID { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Quantity is a double, so fractional quantities fit.
        /// </summary>
        public double Quantity { get; set; }
        public bool IsBillable { get; set; }
        public bool IsExternal { get; set; }
        public bool IsAdminFixed { get; set; }
        public bool IsMarkupFixed { get; set; }
        public double LabourAmount { get; set; }
        /// <summary>
        /// Tax here is held as amounts, whereas the Service* fields hold tax rates.
        /// </summary>
        public double LabourTaxAmount { get; set; }
        public double MaterialAmount { get; set; }
        public double MaterialTaxAmount { get; set; }
        public double AdminAmount { get; set; }
        public double AdminTaxAmount { get; set; }
        public double MarkupAmount { get; set; }
        public double MarkupTaxAmount { get; set; }
        /// <summary>
        /// ServiceIsBillable sits beside the line's own IsBillable, so the two can differ.
        /// </summary>
        public bool ServiceIsBillable { get; set; }
        public double ServiceLabourAmount { get; set; }
        public double ServiceLabourTaxRate { get; set; }
        public double ServiceMaterialAmount { get; set; }
        public double ServiceMaterialTaxRate { get; set; }
        public double ServiceAdminAmount { get; set; }
        public double ServiceAdminTaxRate { get; set; }
        public double ServiceMarkupAmount { get; set; }
        public double ServiceMarkupTaxRate { get; set; }
        public BillingRuleLevel DifferentCharge { get; set; }
        public BillingRuleLevel DifferentBillable { get; set; }
        public BillingRuleLevel BillableNoCharge { get; set; }
        public BillingRuleLevel BillableNonBillableRT { get; set; }
    }
}
