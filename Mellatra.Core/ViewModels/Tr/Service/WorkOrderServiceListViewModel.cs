/*
 * Shows the service lines of one work order together with their total and lease status, and links
 * to the screens that add or edit a service or change the lease. On resume the view model closes
 * if the device is offline; otherwise it binds the data again and reports a screen view.
 * BindExtraData reads the loaded WorkOrder, fetches the services, lease and tenant lease count
 * together, and maps the services into view rows. It then fills the total and lease text and may
 * show lease warnings. The computed visibility flags are refreshed only after that data is in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Mellatra.Core.Models;
using Mellatra.Core.Repositories;
using Mellatra.Core.Views.Tr.Service;
using Acr.UserDialogs;
using Mellatra.Core.ViewModels.Tr.Lease;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AS.Google.Analytics.Droid;

namespace Mellatra.Core.ViewModels.Tr.Service
{
    public class WorkOrderServiceListViewModel : BaseWorkOrderViewModel, IMenuViewModel
    {
        public int WoId;

        /// <summary>
        /// Number of leases the tenant has, set in BindExtraData. ShowChangeLease, the lease
        /// warnings and the fallback lease text all require it to be above zero.
        /// </summary>
        private int tenantLeaseCount;
        /// <summary>
        /// Lease fetched for WorkOrder.LeaseID; null here leads SetTotalServicesText to show the
        /// no-lease text when the tenant has leases.
        /// </summary>
        private Mellatra.Employees.Api.Models.Lease lease = null;
        private bool noData;
        private IEnumerable<WorkOrderServiceView> workOrderServices;
        private string servicesTotal;
        private bool showServices;
        private bool showLease;
        private string leaseCode;

        public WorkOrderServiceListViewModel(IWorkOrderServiceRepository woServiceRepository, IWoTrRepository woTrRepository, IUserDialogs userInteraction, IMvxMessenger messenger)
        {
            this.woServiceRepository = woServiceRepository;
            this.userInteraction = userInteraction;
            oo = messenger;
            this.woTrRepository = woTrRepository;
            // The menu starts with the Services entry selected, and BindExtraData later binds it
            // to the loaded work order.
            MenuView = new WoMenuViewModel(WoMenuSelection.Services, messenger);
        }

        public void Init(IMvxBundle parameters)
        {
            // The navigation bundle must carry the work order id under the key "woId"; it becomes
            // WorkOrderID, which the commands and the error log use.
            WorkOrderID = Convert.ToInt32(parameters.Data["woId"]);
        }

        protected override async Task BindExtraData()
        {
            // IsLoading is cleared on both the success and the failure path, so a fault in any
            // step below cannot leave the view stuck loading.
            IsLoading = true;

            try
            {
                var menuVM = (WoMenuViewModel)MenuView;
                // BindExtraData dereferences WorkOrder throughout, so it depends on the work order
                // being loaded before it runs.
                menuVM.BindWorkOrder(WorkOrder);

                // The three requests are started before any await so they run concurrently, and
                // WhenAll waits for all of them. If any fails, the await throws and the catch
                // below handles it.
                var woTask = woServiceRepository.GetByWorkOrder(WorkOrder.ID);
                var leaseTask = woServiceRepository.GetLease(WorkOrder.LeaseID);
                var leaseCountTask = woServiceRepository.GetTenantLeaseCount(WorkOrder.TenantID);

                await Task.WhenAll(woTask, leaseTask, leaseCountTask);

                // Reading .Result is non-blocking here because WhenAll has completed. Rows with
                // ServiceID 0 get the localized no-billable-services text instead of their own
                // description; every other field is copied across.
                WorkOrderServices = woTask.Result.Select(x => new WorkOrderServiceView()
                {
                    ID = x.ID,
                    Description = x.ServiceID == 0 ? this[ViewModelConstants.NoBillableServices] : x.Description,
                    AdminAmount = x.AdminAmount,
                    AdminTaxAmount = x.AdminTaxAmount,
                    MarkupAmount = x.MarkupAmount,
                    MarkupTaxAmount = x.MarkupTaxAmount,
                    MaterialAmount = x.MaterialAmount,
                    MaterialTaxAmount = x.MaterialTaxAmount,
                    LabourAmount = x.LabourAmount,
                    LabourTaxAmount = x.LabourTaxAmount,
                    IsMarkupFixed = x.IsMarkupFixed,
                    IsAdminFixed = x.IsAdminFixed,
                    IsBillable = x.IsBillable,
                    IsExternal = x.IsExternal,
                    ServiceID = x.ServiceID,
                    WorkOrderID = x.WorkOrderID,
                    Quantity = x.Quantity,
                    ServiceLabourAmount = x.ServiceLabourAmount,
                    ServiceMaterialAmount = x.ServiceMaterialAmount,
                    ServiceMarkupAmount = x.ServiceMarkupAmount,
                    ServiceAdminAmount = x.ServiceAdminAmount,
                    ServiceLabourTaxRate = x.ServiceLabourTaxRate,
                    ServiceMaterialTaxRate = x.ServiceMaterialTaxRate,
                    ServiceMarkupTaxRate = x.ServiceMarkupTaxRate,
                    ServiceAdminTaxRate = x.ServiceAdminTaxRate,
                    ServiceIsBillable = x.ServiceIsBillable,
                    Comment = x.Comment
                });
                // lease and tenantLeaseCount must be assigned before SetTotalServicesText, which
                // reads both to build the lease text.
                lease = leaseTask.Result;
                tenantLeaseCount = leaseCountTask.Result;

                SetTotalServicesText();

                if (WorkOrderServices != null && WorkOrderServices.Any())
                {
                    NoData = false;

                    // Lease warnings are only relevant when at least one row is billable, so a
                    // list of only non-billable rows never raises them.
                    if (WorkOrderServices.Any(x => x.IsBillable))
                        await ApplyLeaseRules();
                }
                else NoData = true;

                IsLoading = false;
                // ShowChangeLease and ShowAddService are computed and have no setters, so the view
                // is notified here, once tenantLeaseCount and WorkOrder are current. On failure
                // this is skipped.
                RaisePropertyChanged("ShowChangeLease");
                RaisePropertyChanged("ShowAddService");
            }
            catch (Exception ex)
            {
                IsLoading = false;
                // Any failure in the fetches, the mapping or the lease dialog ends here with the
                // work order id logged and the exception message shown.
                Log.Error(ex, "Get WoServices Failed WoID={WorkOrderId}", WorkOrderID);
                DisplayErrorDialog(ex.Message, this[ViewModelConstants.Error]);
            }
        }

        public async override void IsResumed()
        {
            base.IsResumed();

            // Offline, the list is not bound at all. The user is warned, the screen closes after
            // the alert is dismissed, and no screen view is tracked.
            if (!AppGlobal.IsOnline())
            {
                await userInteraction.AlertAsync(this[ViewModelConstants.NO_INTERNET_SERVICE_LIST], this[ViewModelConstants.Warning]);
                Close(this);
                return;
            }

            await DataBind();

            GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("TR Services", AppGlobal.IsOnline());
        }

        public IEnumerable<WorkOrderServiceView> WorkOrderServices
        {
            get
            {
                return workOrderServices;
            }
            set
            {
                workOrderServices = value;
                RaisePropertyChanged("WorkOrderServices");
            }
        }

        public IMvxViewModel MenuView { get; private set; }

        public ICommand OnSelectService
        {
            get
            {
                // Each read of this property builds a new command. The selected row's id is passed
                // as "wosid" alongside "woid" so the entry screen opens that existing service.
                return new MvxCommand<WorkOrderServiceView>(item =>
                {
                    var paramList = new Dictionary<string, string>
                    {
                        { "woid", WorkOrderID.ToString() },
                        { "wosid", item.ID.ToString() }
                    };
                    ShowViewModel<WorkOrderServiceEntryViewModel>(paramList);
                });
            }
        }

        public ICommand ChangeLease
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The whole work order is passed to the lease list as JSON, together with its
                    // tenant and current lease ids.
                    var paramList = new Dictionary<string, string>
                    {
                        {"tenantId", WorkOrder.TenantID.ToString()},
                        {"leaseId", WorkOrder.LeaseID.ToString()},
                        {"wo", JsonConvert.SerializeObject(WorkOrder) }
                    };
                    ShowViewModel<LeaseCodeListViewModel>(paramList);
                });
            }
        }

        public ICommand AddService
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Only "woid" is passed, without "wosid", so the entry screen is opened for a
                    // new service.
                    var paramList = new Dictionary<string, string>
                    {
                        {"woid", WorkOrderID.ToString() }
                    };
                    ShowViewModel<WorkOrderServiceEntryViewModel>(paramList);                   
                });
            }
        }

        public string ServicesTotal
        {
            get
            {
                return servicesTotal;
            }
            set
            {
                servicesTotal = value;
                RaisePropertyChanged("ServicesTotal");
            }
        }

        public bool ShowChangeLease
        {
            get
            {
                // All five conditions must hold. The last clause parses as (no billing approval
                // and status before Invoiced) or (billing approval and status before
                // BillingApproved), because && binds tighter than ||. For example, a user with
                // billing approval and a work order already Invoiced but not yet BillingApproved
                // still sees the button, provided the other four tests pass.
                return tenantLeaseCount > 0 &&
                    !WorkOrder.IsPendingInvoice &&
                    (int)AppGlobal.User.ShowServices >= (int)AppGlobal.ShowServicesSettings.ReadOnly &&
                    (int)AppGlobal.User.ShowLeases >= (int)AppGlobal.ShowLeasesSettings.ActiveCodes &&
                    (!AppGlobal.User.UsesBillingApproval && (int)WorkOrder.Status < (int)AppGlobal.WOStatus.Invoiced || AppGlobal.User.UsesBillingApproval && (int)WorkOrder.Status < (int)AppGlobal.WOStatus.BillingApproved);
            }
        }

        public bool ShowAddService
        {
            get
            {
                // This is the same status test that closes ShowChangeLease. Adding services is
                // allowed until the work order reaches Invoiced, or BillingApproved for users who
                // use billing approval.
                return !AppGlobal.User.UsesBillingApproval && (int)WorkOrder.Status < (int)AppGlobal.WOStatus.Invoiced ||
                    AppGlobal.User.UsesBillingApproval && (int)WorkOrder.Status < (int)AppGlobal.WOStatus.BillingApproved;
            }
        }

        public bool ShowServices
        {
            get
            {
                return showServices;
            }
            set
            {
                showServices = value;
                RaisePropertyChanged("ShowServices");
            }
        }

        public bool ShowLease
        {
            get
            {
                return showLease;
            }
            set
            {
                showLease = value;
                RaisePropertyChanged("ShowLease");
            }
        }

        public string LeaseCode
        {
            get
            {
                return leaseCode;
            }
            set
            {
                leaseCode = value;
                RaisePropertyChanged("LeaseCode");
            }
        }

        public bool NoData
        {
            get { return noData; }
            set { noData = value; RaisePropertyChanged(() => NoData); }
        }

        private async Task ApplyLeaseRules()
        {
            // The rules are checked only when the user has billing rules and may see at least
            // active lease codes.
            if (AppGlobal.User.BillingRules != null && AppGlobal.User.BillingRules.Length > 0 && (int)AppGlobal.User.ShowLeases >= (int)AppGlobal.ShowLeasesSettings.ActiveCodes)
            {
                var leaseRules = AppGlobal.User.BillingRules.Where(x => x.Type == (BillingRuleType)(int)RULE_TYPE.LEASE_INACTIVE || x.Type == (BillingRuleType)(int)RULE_TYPE.LEASE_MISSING);
                string errorMsgs = string.Empty;
                // Messages are gathered into one string, one per line, so all warnings appear in a
                // single dialog. Each matching rule adds its message, so two rules of the same
                // type add the same line twice. The work order's warning level must be above
                // NORMAL and the tenant must have a lease.
                leaseRules.Each(x =>
                {
                    if (x.Type == (BillingRuleType)(int)RULE_TYPE.LEASE_INACTIVE && (int)WorkOrder.InactiveLease > (int)AppGlobal.WARNING_BILLINGRULES.NORMAL && tenantLeaseCount > 0)
                    {
                        errorMsgs += this[ViewModelConstants.INACTIVE_LEASE_MSG] + Environment.NewLine;
                    }

                    if (x.Type == (BillingRuleType)(int)RULE_TYPE.LEASE_MISSING && (int)WorkOrder.MissingLease > (int)AppGlobal.WARNING_BILLINGRULES.NORMAL && tenantLeaseCount > 0)
                    {
                        errorMsgs += this[ViewModelConstants.MISSING_LEASE_MSG] + Environment.NewLine;
                    }
                });

                if (!string.IsNullOrEmpty(errorMsgs))
                    await DisplayErrorDialogAsync(errorMsgs, this[ViewModelConstants.Warning]);
            }
        }

        private void SetTotalServicesText()
        {
            double total = 0;
            // The total is summed over every row, billable or not, before the dollar setting is
            // checked. The summed value is used only when ShowServices is true.
            WorkOrderServices.Each(s => total += s.Total);

            ShowServices = (int)AppGlobal.User.ShowServiceDollarValues >= (int)AppGlobal.ShowServiceDollarValuesSettings.Enabled;
            if (ShowServices)
            {
                ServicesTotal = string.Format(System.Globalization.CultureInfo.CurrentCulture, this[ViewModelConstants.TotalServiceAmount], total);
            }

            // A lease counts as shown only if it exists, is active and has an external code. With
            // code "A1" and unit code "3", LeaseCode becomes the localized lease label, then " A1
            // - 3". With no unit code, the " - 3" part is left off.
            ShowLease = lease != null && lease.IsActive && !string.IsNullOrEmpty(lease.ExternalCode);
            if (ShowLease)
            {
                LeaseCode = string.Format("{0} {1}", this[ViewModelConstants.Lease], lease.ExternalCode);
                if (!string.IsNullOrEmpty(lease.ExternalUnitCode))
                    LeaseCode += string.Format(" - {0}", lease.ExternalUnitCode);
            }
            else
            {
                // When the tenant has leases, a null lease shows the no-lease text. Any other
                // lease that failed the test above, including an active one with no external code,
                // shows the inactive-lease text. A tenant without leases gets an empty string.
                LeaseCode = tenantLeaseCount > 0 ? (lease == null ? this[ViewModelConstants.NoLeaseSelected] : this[ViewModelConstants.InactiveLeaseSelected]) : string.Empty;
            }
        }

        public void SetMenuSelection()
        {
            // Selects the menu entry at a fixed index through the menu view model built in the
            // constructor.
            var menuVM = (WoMenuViewModel)MenuView;
            menuVM.SetSelection(6);
        }
    }
}
