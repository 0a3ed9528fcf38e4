/*
 * Holds one service line of a work order: labour, material, markup and admin amounts, each with a
 * tax amount, plus a Service snapshot of the catalogue rates the line came with. Editing the
 * quantity, an amount or a tax re-derives the figures that depend on it. Labour and material come
 * first, then markup, then admin, each followed by its tax; most paths then round all eight
 * amounts to the cent and raise all property changes. The Service* properties compute the
 * catalogue-expected figures live, and the Different* flags compare them with the stored amounts
 * when billing rules exist. Convert maps the line back to a WorkOrderService.
 */
namespace Mellatra.Core.ViewModels.Tr.Service
{
    using System;
    using Mellatra.Core.Infrastructure;
    using Mellatra.Core.Views.Tr.Service;
    using Mellatra.Employees.Api.Models;

    using Cirrious.MvvmCross.ViewModels;

    using Newtonsoft.Json;

    public class WorkOrderServiceViewModel : MvxViewModel
    {
        /// <summary>
        /// Added before rounding so a value sitting on or just below a half cent rounds up.
        /// Math.Round defaults to banker's rounding, which turns 0.125 into 0.12, while 0.1250001
        /// becomes 0.13.
        /// </summary>
        private static readonly double DOLLAR_FRACTION = 0.0000001;

        private readonly IWorkflowResolver workflowResolver;

        private bool tenantIsTaxExempt;

        private bool requestTypeIsBillable;

        private int id;

        private string description;

        private string comment;

        private int serviceID;

        private bool isBillable;

        private bool isExternal;

        private double quantity;

        private double labourAmount;

        private double materialAmount;

        private double markupAmount;

        private double adminAmount;

        private double labourTaxAmount;

        private double materialTaxAmount;

        private double markupTaxAmount;

        private double adminTaxAmount;

        /// <summary>
        /// Field initializers run before constructor bodies, so this label is already set when the
        /// constructors test ServiceID.
        /// </summary>
        private string noBillableServices = AppGlobal.Resources.GetString("NoBillableServices");

        /// <summary>
        /// Leaves Service null. It must be assigned, or restored by ReloadFromBundle, before
        /// Quantity, TenantIsTaxExempt or any amount or tax setter runs, since they all read
        /// Service.
        /// </summary>
        public WorkOrderServiceViewModel(IWorkflowResolver workflowResolver)
        {
            this.workflowResolver = workflowResolver;
        }

        /// <summary>
        /// Loads a stored line unchanged. Quantity, IsExternal, the amounts and the taxes go
        /// straight into fields because their setters would recompute other figures and read
        /// Service, which is only built at the end. A ServiceID of 0 shows the no-billable-services
        /// label instead of the description.
        /// </summary>
        public WorkOrderServiceViewModel(WorkOrderServiceView wos, IWorkflowResolver workflowResolver)
        {
            this.workflowResolver = workflowResolver;

            this.ID = wos.ID;
            this.Description = wos.ServiceID == 0 ? noBillableServices : wos.Description;
            this.quantity = wos.Quantity;
            this.ServiceID = wos.ServiceID;
            this.WorkOrderID = wos.WorkOrderID;
            this.IsBillable = wos.IsBillable;
            this.isExternal = wos.IsExternal;
            this.IsMarkupFixed = wos.IsMarkupFixed;
            this.IsAdminFixed = wos.IsAdminFixed;

            this.labourAmount = wos.LabourAmount;
            this.materialAmount = wos.MaterialAmount;
            this.markupAmount = wos.MarkupAmount;
            this.adminAmount = wos.AdminAmount;
            this.labourTaxAmount = wos.LabourTaxAmount;
            this.materialTaxAmount = wos.MaterialTaxAmount;
            this.markupTaxAmount = wos.MarkupTaxAmount;
            this.adminTaxAmount = wos.AdminTaxAmount;

            this.DifferentBillable = wos.DifferentBillable;
            this.DifferentCharge = wos.DifferentCharge;

            this.BillableNoCharge = wos.BillableNoCharge;
            this.BillableNonBillableRT = wos.BillableNonBillableRT;

            this.Comment = wos.Comment;

            // Catalogue snapshot read by the Service* properties and the Recalculate methods; its
            // fixed flags come from the line's own IsAdminFixed and IsMarkupFixed.
            this.Service = new ServiceView
            {
                ID = wos.ServiceID,
                IsBillable = wos.ServiceIsBillable,
                AdminAmount = wos.ServiceAdminAmount,
                AdminTaxRate = wos.ServiceAdminTaxRate,
                AdminFixed = wos.IsAdminFixed,
                MaterialAmount = wos.ServiceMaterialAmount,
                MaterialTaxRate = wos.ServiceMaterialTaxRate,
                MarkupAmount = wos.ServiceMarkupAmount,
                MarkupTaxRate = wos.ServiceMarkupTaxRate,
                LabourAmount = wos.ServiceLabourAmount,
                LabourTaxRate = wos.ServiceLabourTaxRate,
                MarkupFixed = wos.IsMarkupFixed,
                Quantity = wos.Quantity
            };
        }

        /// <summary>
        /// Same mapping as the WorkOrderServiceView constructor, taking its values from a
        /// WorkOrderService.
        /// </summary>
        public WorkOrderServiceViewModel(WorkOrderService wos, IWorkflowResolver workflowResolver)
        {
            this.workflowResolver = workflowResolver;

            this.ID = wos.ID;
            this.Description = wos.ServiceID == 0 ? noBillableServices : wos.Description;
            this.quantity = wos.Quantity;
            this.ServiceID = wos.ServiceID;
            this.WorkOrderID = wos.WorkOrderID;
            this.IsBillable = wos.IsBillable;
            this.isExternal = wos.IsExternal;
            this.IsMarkupFixed = wos.IsMarkupFixed;
            this.IsAdminFixed = wos.IsAdminFixed;

            this.labourAmount = wos.LabourAmount;
            this.materialAmount = wos.MaterialAmount;
            this.markupAmount = wos.MarkupAmount;
            this.adminAmount = wos.AdminAmount;
            this.labourTaxAmount = wos.LabourTaxAmount;
            this.materialTaxAmount = wos.MaterialTaxAmount;
            this.markupTaxAmount = wos.MarkupTaxAmount;
            this.adminTaxAmount = wos.AdminTaxAmount;

            this.DifferentBillable = wos.DifferentBillable;
            this.DifferentCharge = wos.DifferentCharge;

            this.BillableNoCharge = wos.BillableNoCharge;
            this.BillableNonBillableRT = wos.BillableNonBillableRT;

            this.Comment = wos.Comment;

            this.Service = new ServiceView
            {
                ID = wos.ServiceID,
                IsBillable = wos.ServiceIsBillable,
                AdminAmount = wos.ServiceAdminAmount,
                AdminTaxRate = wos.ServiceAdminTaxRate,
                AdminFixed = wos.IsAdminFixed,
                MaterialAmount = wos.ServiceMaterialAmount,
                MaterialTaxRate = wos.ServiceMaterialTaxRate,
                MarkupAmount = wos.ServiceMarkupAmount,
                MarkupTaxRate = wos.ServiceMarkupTaxRate,
                LabourAmount = wos.ServiceLabourAmount,
                LabourTaxRate = wos.ServiceLabourTaxRate,
                MarkupFixed = wos.IsMarkupFixed,
                Quantity = wos.Quantity
            };
        }

        /// <summary>
        /// Only Service is kept in the bundle; the amounts, taxes and flags are not restored here.
        /// </summary>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            this.Service = JsonConvert.DeserializeObject<ServiceView>(state.Data["service"]);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            bundle.Data["service"] = JsonConvert.SerializeObject(this.Service);
        }

        /// <summary>
        /// Setting it writes into Service, so Service must exist. Only the Service* tax figures and
        /// the tax Different* flags are announced; the stored tax amounts change only at the next
        /// recalculation.
        /// </summary>
        public bool TenantIsTaxExempt
        {
            get
            {
                return tenantIsTaxExempt;
            }

            set
            {
                tenantIsTaxExempt = value;
                this.Service.IsTenantTaxExempt = value;

                RaisePropertyChanged(() => this.TenantIsTaxExempt);
                RaisePropertyChanged(() => this.ServiceLabourTaxAmount);
                RaisePropertyChanged(() => this.ServiceMarkupTaxAmount);
                RaisePropertyChanged(() => this.ServiceMaterialTaxAmount);
                RaisePropertyChanged(() => this.ServiceAdminTaxAmount);
                RaisePropertyChanged(() => this.DifferentLabourTaxAmount);
                RaisePropertyChanged(() => this.DifferentMarkupTaxAmount);
                RaisePropertyChanged(() => this.DifferentMaterialTaxAmount);
                RaisePropertyChanged(() => this.DifferentAdminTaxAmount);
            }
        }

        public bool RequestTypeIsBillable
        {
            get
            {
                return requestTypeIsBillable;
            }

            set
            {
                requestTypeIsBillable = value;
                RaisePropertyChanged(() => this.RequestTypeIsBillable);
            }
        }

        public bool IsCommonArea { get; set; }

        public int ID
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
                RaisePropertyChanged(() => this.ID);
            }
        }

        public int WorkOrderID { get; set; }

        public bool IsMarkupFixed { get; set; }

        public bool IsAdminFixed { get; set; }

        public BillingRuleLevel DifferentCharge { get; set; }

        public BillingRuleLevel DifferentBillable { get; set; }

        public BillingRuleLevel BillableNoCharge { get; set; }

        public BillingRuleLevel BillableNonBillableRT { get; set; }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
                RaisePropertyChanged(() => this.Description);
            }
        }

        public string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                comment = value;
                RaisePropertyChanged(() => this.Comment);
            }
        }

        public int ServiceID
        {
            get
            {
                return serviceID;
            }

            set
            {
                serviceID = value;
                RaisePropertyChanged(() => this.ServiceID);
            }
        }

        public bool IsBillable
        {
            get
            {
                return isBillable;
            }

            set
            {
                isBillable = value;
                RaisePropertyChanged(() => this.IsBillable);
            }
        }

        /// <summary>
        /// When external labour tax is not calculated and the line becomes external, labour tax is
        /// zeroed through the LabourTaxAmount setter. That setter also revisits the other taxes and
        /// raises every property.
        /// </summary>
        public bool IsExternal
        {
            get
            {
                return isExternal;
            }

            set
            {
                isExternal = value;
                RaisePropertyChanged(() => this.IsExternal);
                RaisePropertyChanged(() => this.ServiceLabourTaxAmount);
                RaisePropertyChanged(() => this.DifferentLabourTaxAmount);

                if (!this.workflowResolver.TrBilling.CanCalculateExternalLabourTax && value)
                {
                    LabourTaxAmount = 0;
                }
            }
        }

        /// <summary>
        /// Labour and material are reset to catalogue amount times quantity, which discards typed
        /// values, and then their taxes are forced. Markup follows labour plus material and admin
        /// follows markup, so this order must be kept. For example, catalogue labour 40 at quantity
        /// 2.5 gives labour 100.
        /// </summary>
        public double Quantity
        {
            get
            {
                return quantity;
            }

            set
            {
                quantity = value;
                this.Service.Quantity = value;

                this.RecalculateLabourMaterial();
                this.RecalculateLabourTax(false, true);
                this.RecalculateMaterialTax(false, true);
                this.RecalculateMarkup();
                this.RecalculateMarkupTax(false, true);
                this.RecalculateAdmin();
                this.RecalculateAdminTax(false, true);

                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Keeps the typed labour and re-derives only what depends on it. Material tax is called
        /// without forceRecalc, so it changes only when the tenant is exempt; markup, admin and
        /// their taxes are recomputed from the new labour.
        /// </summary>
        public double LabourAmount
        {
            get
            {
                return labourAmount;
            }

            set
            {
                labourAmount = value;
                this.RecalculateLabourTax(false, true);
                this.RecalculateMaterialTax();
                this.RecalculateMarkup();
                this.RecalculateMarkupTax(false, true);
                this.RecalculateAdmin();
                this.RecalculateAdminTax(false, true);

                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Mirrors LabourAmount for material: labour tax is only zeroed where its rule demands, and
        /// markup, admin and their taxes are recomputed.
        /// </summary>
        public double MaterialAmount
        {
            get
            {
                return materialAmount;
            }

            set
            {
                materialAmount = value;
                this.RecalculateLabourTax();
                this.RecalculateMaterialTax(false, true);
                this.RecalculateMarkup();
                this.RecalculateMarkupTax(false, true);
                this.RecalculateAdmin();
                this.RecalculateAdminTax(false, true);

                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// The typed markup is kept; admin and the markup and admin taxes follow it, while labour
        /// and material tax are only zeroed where their rules demand.
        /// </summary>
        public double MarkupAmount
        {
            get
            {
                return markupAmount;
            }

            set
            {
                markupAmount = value;
                this.RecalculateLabourTax();
                this.RecalculateMaterialTax();
                this.RecalculateMarkupTax(false, true);
                this.RecalculateAdmin();
                this.RecalculateAdminTax(false, true);

                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Only admin tax is recomputed, from the typed admin amount.
        /// </summary>
        public double AdminAmount
        {
            get
            {
                return adminAmount;
            }

            set
            {
                adminAmount = value;
                this.RecalculateLabourTax();
                this.RecalculateMaterialTax();
                this.RecalculateAdminTax(false, true);

                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// manualOverride keeps the typed labour tax. The other taxes are called without
        /// forceRecalc, so they only drop to zero where required, and RecalculateAdminTax then
        /// rounds every amount.
        /// </summary>
        public double LabourTaxAmount
        {
            get
            {
                return labourTaxAmount;
            }

            set
            {
                labourTaxAmount = value;
                this.RecalculateLabourTax(true);
                this.RecalculateMaterialTax();
                this.RecalculateMarkupTax();
                this.RecalculateAdminTax();

                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Same pattern as LabourTaxAmount, keeping the typed material tax.
        /// </summary>
        public double MaterialTaxAmount
        {
            get
            {
                return materialTaxAmount;
            }

            set
            {
                materialTaxAmount = value;
                this.RecalculateLabourTax();
                this.RecalculateMaterialTax(true);
                this.RecalculateMarkupTax();
                this.RecalculateAdminTax();
                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Same pattern as LabourTaxAmount, keeping the typed markup tax.
        /// </summary>
        public double MarkupTaxAmount
        {
            get
            {
                return markupTaxAmount;
            }

            set
            {
                markupTaxAmount = value;
                this.RecalculateLabourTax();
                this.RecalculateMaterialTax();
                this.RecalculateMarkupTax(true);
                this.RecalculateAdminTax();

                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// RecalculateAdminTax(true) returns before RoundValues, so after a typed admin tax no
        /// amount is rounded in this setter.
        /// </summary>
        public double AdminTaxAmount
        {
            get
            {
                return adminTaxAmount;
            }

            set
            {
                adminTaxAmount = value;
                this.RecalculateLabourTax();
                this.RecalculateMaterialTax();
                this.RecalculateMarkupTax();
                this.RecalculateAdminTax(true);

                this.RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Sum of the four stored amounts, rounded to cents; for example 100 + 50 + 15 + 8.25 =
        /// 173.25.
        /// </summary>
        public double PreTaxTotal
        {
            get
            {
                return this.RoundToCent(this.LabourAmount + this.MaterialAmount + this.MarkupAmount + this.AdminAmount);
            }
        }

        public double TaxTotal
        {
            get
            {
                return this.RoundToCent(this.LabourTaxAmount + this.MarkupTaxAmount + this.MaterialTaxAmount + this.AdminTaxAmount);
            }
        }

        /// <summary>
        /// Rounded once more after adding the two already rounded subtotals.
        /// </summary>
        public double Total
        {
            get
            {
                return this.RoundToCent(this.PreTaxTotal + this.TaxTotal);
            }
        }

        /// <summary>
        /// Catalogue labour for the current quantity, the expected figure behind
        /// DifferentLabourAmount.
        /// </summary>
        public double ServiceLabourAmount
        {
            get
            {
                return this.Service.LabourAmount * this.Quantity;
            }
        }

        public double ServiceMaterialAmount
        {
            get
            {
                return this.Service.MaterialAmount * this.Quantity;
            }
        }

        /// <summary>
        /// A fixed markup is a per-unit amount times quantity; otherwise MarkupAmount is a
        /// percentage of the expected labour plus material. For example, 100, 50 and 10 give 15,
        /// and a fixed 2 at quantity 3 gives 6.
        /// </summary>
        public double ServiceMarkupAmount
        {
            get
            {
                return this.Service.MarkupFixed ? this.Service.MarkupAmount * this.Quantity : (this.ServiceLabourAmount + this.ServiceMaterialAmount) * this.Service.MarkupAmount / 100;
            }
        }

        /// <summary>
        /// Same rule one level up, with markup in the base: 5 percent of 100 + 50 + 15 gives 8.25.
        /// </summary>
        public double ServiceAdminAmount
        {
            get
            {
                return this.Service.AdminFixed ? this.Service.AdminAmount * this.Quantity : (this.ServiceLabourAmount + this.ServiceMaterialAmount + this.ServiceMarkupAmount) * this.Service.AdminAmount / 100;
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the tax is 0 either when the line is external and
        /// external labour tax is not calculated, or when the tenant is exempt.
        /// </summary>
        public double ServiceLabourTaxAmount
        {
            get
            {
                return !this.workflowResolver.TrBilling.CanCalculateExternalLabourTax && this.IsExternal || this.TenantIsTaxExempt ? 0 : this.ServiceLabourAmount * this.Service.LabourTaxRate / 100;
            }
        }

        public double ServiceMaterialTaxAmount
        {
            get
            {
                return this.TenantIsTaxExempt ? 0 : this.ServiceMaterialAmount * this.Service.MaterialTaxRate / 100;
            }
        }

        public double ServiceMarkupTaxAmount
        {
            get
            {
                return this.TenantIsTaxExempt ? 0 : this.ServiceMarkupAmount * this.Service.MarkupTaxRate / 100;
            }
        }

        public double ServiceAdminTaxAmount
        {
            get
            {
                return this.TenantIsTaxExempt ? 0 : this.ServiceAdminAmount * this.Service.AdminTaxRate / 100;
            }
        }

        /// <summary>
        /// True only when the user has at least one billing rule; otherwise every Different* flag
        /// is false.
        /// </summary>
        private bool UsesBillingRules
        {
            get
            {
                return AppGlobal.User.BillingRules != null && AppGlobal.User.BillingRules.Length > 0;
            }
        }

        /// <summary>
        /// Compares the stored amount with the expected figure rounded to cents, so a one-cent gap,
        /// such as 100.00 against 99.99, sets the flag.
        /// </summary>
        public bool DifferentLabourAmount
        {
            get
            {
                return this.LabourAmount != this.RoundToCent(this.ServiceLabourAmount) && this.UsesBillingRules;
            }
        }

        public bool DifferentLabourTaxAmount
        {
            get
            {
                return this.LabourTaxAmount != this.RoundToCent(this.ServiceLabourTaxAmount) && this.UsesBillingRules;
            }
        }

        public bool DifferentMaterialAmount
        {
            get
            {
                return this.MaterialAmount != this.RoundToCent(this.ServiceMaterialAmount) && this.UsesBillingRules;
            }
        }

        public bool DifferentMaterialTaxAmount
        {
            get
            {
                return this.MaterialTaxAmount != this.RoundToCent(this.ServiceMaterialTaxAmount) && this.UsesBillingRules;
            }
        }

        public bool DifferentMarkupAmount
        {
            get
            {
                return this.MarkupAmount != this.RoundToCent(this.ServiceMarkupAmount) && this.UsesBillingRules;
            }
        }

        public bool DifferentMarkupTaxAmount
        {
            get
            {
                return this.MarkupTaxAmount != this.RoundToCent(this.ServiceMarkupTaxAmount) && this.UsesBillingRules;
            }
        }

        public bool DifferentAdminAmount
        {
            get
            {
                return this.AdminAmount != this.RoundToCent(this.ServiceAdminAmount) && this.UsesBillingRules;
            }
        }

        public bool DifferentAdminTaxAmount
        {
            get
            {
                return this.AdminTaxAmount != this.RoundToCent(this.ServiceAdminTaxAmount) && this.UsesBillingRules;
            }
        }

        /// <summary>
        /// Requires the user's UsesAdmin setting and a ShowServiceDollarValues level whose int
        /// value is at least 1.
        /// </summary>
        public bool UsesAdmin
        {
            get
            {
                return AppGlobal.User.UsesAdmin && (int)AppGlobal.User.ShowServiceDollarValues >= 1;
            }
        }

        /// <summary>
        /// Catalogue snapshot built by the constructors or restored from the bundle; every
        /// recalculation reads it.
        /// </summary>
        public ServiceView Service { get; set; }

        /// <summary>
        /// Overwrites labour and material with catalogue amount times quantity, without rounding.
        /// Markup, admin and the taxes must be recalculated afterwards to match.
        /// </summary>
        public void RecalculateLabourMaterial()
        {
            this.labourAmount = this.Service.LabourAmount * this.quantity;
            this.materialAmount = this.Service.MaterialAmount * this.quantity;
        }

        /// <summary>
        /// manualOverride leaves a typed tax untouched. In the zero case the tax is cleared
        /// whatever forceRecalc says. Otherwise the computed tax is written only with forceRecalc,
        /// and only when its cent value differs from the stored one. For example, labour 100 at 13
        /// percent gives 13, which leaves a stored 13.00 as it is.
        /// </summary>
        public void RecalculateLabourTax(bool manualOverride = false, bool forceRecalc = false)
        {
            if (manualOverride)
            {
                return;
            }

            if (!this.workflowResolver.TrBilling.CanCalculateExternalLabourTax && this.IsExternal || this.TenantIsTaxExempt)
            {
                this.labourTaxAmount = 0;
            }
            else
            {
                var recalctax = this.labourAmount * this.Service.LabourTaxRate / 100;

                if (forceRecalc)
                {
                    if (this.RoundToCent(recalctax) != this.labourTaxAmount)
                    {
                        this.labourTaxAmount = recalctax;
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme as RecalculateLabourTax, with tenant exemption as the only zero case.
        /// </summary>
        public void RecalculateMaterialTax(bool manualOverride = false, bool forceRecalc = false)
        {
            if (manualOverride)
            {
                return;
            }

            if (this.TenantIsTaxExempt)
            {
                this.materialTaxAmount = 0;
            }
            else
            {
                var recalctax = this.materialAmount * this.Service.MaterialTaxRate / 100;

                if (forceRecalc)
                {
                    if (this.RoundToCent(recalctax) != this.materialTaxAmount)
                    {
                        this.materialTaxAmount = recalctax;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the stored labour and material, so it must run after they change; in the
        /// percentage case (100 + 50) × 10 / 100 gives 15.
        /// </summary>
        public void RecalculateMarkup()
        {
            if (this.Service.MarkupFixed)
            {
                this.markupAmount = this.Service.MarkupAmount * this.quantity;
            }
            else
            {
                this.markupAmount = (this.labourAmount + this.materialAmount) * this.Service.MarkupAmount
                                    / 100;
            }
        }

        /// <summary>
        /// Same scheme as RecalculateLabourTax, applied to the stored markup.
        /// </summary>
        public void RecalculateMarkupTax(bool manualOverride = false, bool forceRecalc = false)
        {
            if (manualOverride)
            {
                return;
            }

            if (this.TenantIsTaxExempt)
            {
                this.markupTaxAmount = 0;
            }
            else
            {
                var recalctax = this.markupAmount * this.Service.MarkupTaxRate / 100;

                if (forceRecalc)
                {
                    if (this.RoundToCent(recalctax) != this.markupTaxAmount)
                    {
                        this.markupTaxAmount = recalctax;
                    }
                }
            }
        }

        /// <summary>
        /// Admin is 0 when the user does not use admin. Otherwise a fixed admin is per unit, and a
        /// percentage applies to labour, material and markup, so markup must be current first.
        /// </summary>
        public void RecalculateAdmin()
        {
            if (!AppGlobal.User.UsesAdmin)
            {
                this.adminAmount = 0;
            }
            else if (this.Service.AdminFixed)
            {
                this.adminAmount = this.Service.AdminAmount * this.quantity;
            }
            else
            {
                this.adminAmount = (this.labourAmount + this.materialAmount + this.markupAmount) * this.Service.AdminAmount / 100;
            }
        }

        /// <summary>
        /// Every amount and tax setter calls this last, which is why it ends by rounding all eight
        /// amounts.
        /// </summary>
        public void RecalculateAdminTax(bool manualOverride = false, bool forceRecalc = false)
        {
            if (manualOverride)
            {
                return;
            }

            if (!AppGlobal.User.UsesAdmin || this.TenantIsTaxExempt)
            {
                this.adminTaxAmount = 0;
            }
            else
            {
                var recalctax = this.adminAmount * this.Service.AdminTaxRate / 100;

                if (forceRecalc)
                {
                    if (this.RoundToCent(recalctax) != this.adminTaxAmount)
                    {
                        this.adminTaxAmount = recalctax;
                    }
                }
            }

            // Rounding happens only here, so figures computed earlier in a setter, such as markup
            // feeding admin, stay unrounded until this point.
            this.RoundValues();
        }

        /// <summary>
        /// Writes the fields directly, so no change notification is raised; the setters call
        /// RaiseAllPropertiesChanged afterwards.
        /// </summary>
        public void RoundValues()
        {
            this.adminAmount = this.RoundToCent(this.adminAmount);
            this.adminTaxAmount = this.RoundToCent(this.adminTaxAmount);
            this.labourAmount = this.RoundToCent(this.labourAmount);
            this.labourTaxAmount = this.RoundToCent(this.labourTaxAmount);
            this.markupAmount = this.RoundToCent(this.markupAmount);
            this.markupTaxAmount = this.RoundToCent(this.markupTaxAmount);
            this.materialAmount = this.RoundToCent(this.materialAmount);
            this.materialTaxAmount = this.RoundToCent(this.materialTaxAmount);
        }

        public double RoundToCent(double amount)
        {
            return Math.Round(amount + DOLLAR_FRACTION, 2);
        }

        /// <summary>
        /// Copies the line's own values back; Service, IsMarkupFixed and IsAdminFixed are not part
        /// of the result.
        /// </summary>
        public WorkOrderService Convert()
        {
            var wsumodel = new WorkOrderService
            {
                AdminAmount = this.AdminAmount,
                AdminTaxAmount = this.AdminTaxAmount,
                BillableNoCharge = this.BillableNoCharge,
                BillableNonBillableRT = this.BillableNonBillableRT,
                Comment = this.Comment,
                DifferentBillable = this.DifferentBillable,
                DifferentCharge = this.DifferentCharge,
                IsBillable = this.IsBillable,
                IsExternal = this.IsExternal,
                LabourAmount = this.LabourAmount,
                LabourTaxAmount = this.LabourTaxAmount,
                MarkupAmount = this.MarkupAmount,
                MarkupTaxAmount = this.MarkupTaxAmount,
                MaterialAmount = this.MaterialAmount,
                MaterialTaxAmount = this.MaterialTaxAmount,
                Quantity = this.Quantity,
                ServiceID = this.ServiceID,
                WorkOrderID = this.WorkOrderID,
                ID = this.ID
            };

            return wsumodel;
        }
    }
}
