/*
 * Flat snapshot of a WorkOrderServiceViewModel, including copies of its Service's amounts and tax
 * rates, so later changes to the view model are not reflected here. Totals are summed from the
 * work order's own amounts and tax amounts only, not from the Service* copies. ListDetail and
 * ListComment build display text from localized resources, and what they reveal depends on the
 * current user's ShowServices and ShowServiceDollarValues settings in AppGlobal.
 */
using System;
using System.Globalization;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.ViewModels.Tr.Service;

namespace Mellatra.Core.Views.Tr.Service
{
    public class WorkOrderServiceView
    {
        public WorkOrderServiceView()
        {
        }

        /// <summary>
        /// Both vm and vm.Service must be non-null, since their members are read directly.
        /// </summary>
        public WorkOrderServiceView(WorkOrderServiceViewModel vm)
        {
            ID = vm.ID;
            Description = vm.Description;
            Quantity = vm.Quantity;
            ServiceID = vm.ServiceID;
            WorkOrderID = vm.WorkOrderID;
            IsBillable = vm.IsBillable;
            IsExternal = vm.IsExternal;
            IsMarkupFixed = vm.IsMarkupFixed;
            IsAdminFixed = vm.IsAdminFixed;
            LabourAmount = vm.LabourAmount;
            MaterialAmount = vm.MaterialAmount;
            MarkupAmount = vm.MarkupAmount;
            AdminAmount = vm.AdminAmount;
            LabourTaxAmount = vm.LabourTaxAmount;
            MaterialTaxAmount = vm.MaterialTaxAmount;
            MarkupTaxAmount = vm.MarkupTaxAmount;
            AdminTaxAmount = vm.AdminTaxAmount;
            DifferentBillable = vm.DifferentBillable;
            DifferentCharge = vm.DifferentCharge;
            BillableNoCharge = vm.BillableNoCharge;
            BillableNonBillableRT = vm.BillableNonBillableRT;
            ServiceID = vm.ServiceID;
            ServiceIsBillable = vm.Service.IsBillable;
            ServiceAdminAmount = vm.Service.AdminAmount;
            ServiceAdminTaxRate = vm.Service.AdminTaxRate;
            ServiceMaterialAmount = vm.Service.MaterialAmount;
            ServiceMaterialTaxRate = vm.Service.MaterialTaxRate;
            ServiceMarkupAmount = vm.Service.MarkupAmount;
            ServiceMarkupTaxRate = vm.Service.MarkupTaxRate;
            ServiceLabourAmount = vm.Service.LabourAmount;
            ServiceLabourTaxRate = vm.Service.LabourTaxRate;
            Quantity = vm.Quantity;
            Comment = vm.Comment;
        }

        public int ID { get; set; }
        public string Description { get; set; }
        public double Quantity { get; set; }
        public int ServiceID { get; set; }
        public int WorkOrderID { get; set; }
        public string Comment { get; set; }
        public bool IsBillable { get; set; }
        public bool IsExternal { get; set; }
        public bool IsMarkupFixed { get; set; }
        public bool IsAdminFixed { get; set; }
        public BillingRuleLevel DifferentCharge { get; set; }
        public BillingRuleLevel DifferentBillable { get; set; }
        public BillingRuleLevel BillableNoCharge { get; set; }
        public BillingRuleLevel BillableNonBillableRT { get; set; }
        public double LabourAmount { get; set; }
        public double MaterialAmount { get; set; }
        public double MarkupAmount { get; set; }
        public double AdminAmount { get; set; }
        public double LabourTaxAmount { get; set; }
        public double MaterialTaxAmount { get; set; }
        public double MarkupTaxAmount { get; set; }
        public double AdminTaxAmount { get; set; }

        public bool ServiceIsBillable { get; set; }
        public double ServiceLabourAmount { get; set; }
        public double ServiceMaterialAmount { get; set; }
        public double ServiceMarkupAmount { get; set; }
        public double ServiceAdminAmount { get; set; }
        public double ServiceLabourTaxRate { get; set; }
        public double ServiceMaterialTaxRate { get; set; }
        public double ServiceMarkupTaxRate { get; set; }
        public double ServiceAdminTaxRate { get; set; }

        /// <summary>
        /// Sum of the four component amounts: labour 50 + material 20 + markup 5 + admin 2.5 gives
        /// 77.5.
        /// </summary>
        public double PreTaxTotal
        {
            get
            {
                return LabourAmount + MaterialAmount + MarkupAmount + AdminAmount;
            }
        }

        /// <summary>
        /// Sum of the four component tax amounts; no rate is applied here, as the amounts are
        /// already computed.
        /// </summary>
        public double TaxTotal
        {
            get
            {
                return LabourTaxAmount + MarkupTaxAmount + MaterialTaxAmount + AdminTaxAmount;
            }
        }

        public double Total
        {
            get
            {
                // Continuing the PreTaxTotal example, tax amounts summing to 7.75 give a Total of
                // 85.25.
                return PreTaxTotal + TaxTotal;
            }
        }

        public bool ShowComment
        {
            get
            {
                // Both user settings must have an integer value of at least 1; either one at 0
                // hides the comment.
                return (int)AppGlobal.User.ShowServices >= 1 && (int)AppGlobal.User.ShowServiceDollarValues >= 1;
            }
        }

        public string ListDetail
        {
            get
            {
                // Quantity always has two decimals in the current culture, so 1.5 becomes "1.50",
                // or "1,50" where a comma is the decimal separator.
                var listDetail = AppGlobal.Resources.GetString("Qty") + String.Format(CultureInfo.CurrentCulture, "{0:f2}", Quantity);
                // only include billable data if dollar values are allowed
                if ((int)AppGlobal.User.ShowServiceDollarValues >= 1)
                {
                    // The localized Total_detail format receives Total as {0} and the billable or
                    // not-billable label as {1}.
                    listDetail += String.Format(CultureInfo.CurrentCulture, AppGlobal.Resources.GetString("Total_detail"), Total, IsBillable ? AppGlobal.Resources.GetString("BILLABLE") : AppGlobal.Resources.GetString("Not_Billable"));
                    // The external marker sits inside the dollar-value check, so it is hidden
                    // along with the amounts.
                    if (IsExternal)
                    {
                        listDetail += AppGlobal.Resources.GetString("External_detail");
                    }
                }

                return listDetail;
            }
        }

        public string ListComment
        {
            get
            {
                // Returns an empty string instead of the comment when hidden; when shown, Comment
                // itself may still be null.
                return ShowComment ? Comment : "";
            }
        }
    }
}
