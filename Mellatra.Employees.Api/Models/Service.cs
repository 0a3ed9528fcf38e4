/*
 * A service with a billable flag and labour, material, admin and markup amounts, each with its own
 * tax rate. Admin and markup also carry a Fixed flag. ParentId and RequestTypeID link it to other
 * records. WorkOrderService has matching Service* fields.
 */
namespace Mellatra.Employees.Api.Models
{
    public class Service
    {
        public int ID { get; set; }
        public int ParentId { get; set; }
        public int RequestTypeID { get; set; }
        public string Description { get; set; }
        public bool IsBillable { get; set; }
        public double LabourAmount { get; set; }
        public double LabourTaxRate { get; set; }
        public double MaterialAmount { get; set; }
        public double MaterialTaxRate { get; set; }
        public double AdminAmount { get; set; }
        public double AdminTaxRate { get; set; }
        public bool AdminFixed { get; set; }
        public double MarkupAmount { get; set; }
        public double MarkupTaxRate { get; set; }
        public bool MarkupFixed { get; set; }
    }
}
