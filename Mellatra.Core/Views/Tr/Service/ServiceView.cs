/*
 * Plain data holder for a service's pricing: its amounts, tax rates, fixed and billable flags, and
 * a description. It is either built empty for the caller to fill in, or copied from an API Service
 * together with a quantity and a tenant tax-exemption flag that the caller supplies. ID is not
 * among the copied values and keeps its default of 0.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.Views.Tr.Service
{
    public class ServiceView
    {
        public ServiceView()
        {
        }

        /// <summary>
        /// service must be non-null, since its members are read directly; quantity and
        /// isTenantTaxExempt come from the arguments, not from service.
        /// </summary>
        public ServiceView(Mellatra.Employees.Api.Models.Service service, double quantity, bool isTenantTaxExempt)
        {
            Quantity = quantity;
            MarkupFixed = service.MarkupFixed;
            AdminFixed = service.AdminFixed;
            IsTenantTaxExempt = isTenantTaxExempt;
            LabourAmount = service.LabourAmount;
            MaterialAmount = service.MaterialAmount;
            MarkupAmount = service.MarkupAmount;
            AdminAmount = service.AdminAmount;
            IsBillable = service.IsBillable;
            LabourTaxRate = service.LabourTaxRate;
            MarkupTaxRate = service.MarkupTaxRate;
            MaterialTaxRate = service.MaterialTaxRate;
            AdminTaxRate = service.AdminTaxRate;
            Description = service.Description;
        }

        public int ID { get; set; }
        public string Description { get; set; }
        public bool MarkupFixed { get; set; }
        public bool AdminFixed { get; set; }
        public bool IsTenantTaxExempt { get; set; }
        public bool IsBillable { get; set; }
        public double Quantity { get; set; }
        public double LabourAmount { get; set; }
        public double MaterialAmount { get; set; }
        public double MarkupAmount { get; set; }
        public double AdminAmount { get; set; }
        public double LabourTaxRate { get; set; }
        public double MaterialTaxRate { get; set; }
        public double MarkupTaxRate { get; set; }
        public double AdminTaxRate { get; set; }
    }
}
