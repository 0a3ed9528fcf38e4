/*
 * Lists the distinct lease codes across a tenant's leases and marks the code of the lease chosen
 * before. Start checks for a connection, fetches the leases and builds one row per ExternalCode.
 * Choosing a row opens FilteredLeaseViewModel with only that code's leases. A LeaseMessage
 * received on the main thread moves the selection mark. Saved state keeps the fetched leases as
 * JSON, so a reload rebuilds the rows without calling the server.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Acr.UserDialogs;
using Mellatra.Core.Message;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;
using Serilog;

namespace Mellatra.Core.ViewModels.Tr.Lease
{
    public class LeaseCodeListViewModel : BaseViewModel
    {
        private readonly IWorkOrderServiceRepository woServiceRepository;
        private readonly IWoTrRepository woTrRepository;
        private int tenantId;
        private int previousLeaseId;
        private IEnumerable<Mellatra.Employees.Api.Models.Lease> leases;
        /// <summary>
        /// The subscription is taken in the constructor and held until IsDestroyed releases it.
        /// </summary>
        private MvxSubscriptionToken leaseToken;
        private WorkOrderTr workOrder;
        private IList<LeaseViewModel> leaseCodes;
        private bool noData;

        public LeaseCodeListViewModel(IUserDialogs userInteraction, IMvxMessenger messenger,
            IWorkOrderServiceRepository woServiceRepository, IWoTrRepository woTrRepository)
        {
            this.userInteraction = userInteraction;
            this.messenger = messenger;
            this.woServiceRepository = woServiceRepository;
            this.woTrRepository = woTrRepository;
            // The handler runs on the main thread because it changes the bound Selected flags.
            leaseToken = this.messenger.SubscribeOnMainThread<LeaseMessage>(OnLeaseSelected);
        }

        /// <summary>
        /// wo is a JSON WorkOrderTr, and a null or empty string leaves workOrder unset.
        /// </summary>
        public void Init(int tenantId, int leaseId, string wo)
        {
            this.tenantId = tenantId;
            previousLeaseId = leaseId;
            if (!string.IsNullOrEmpty(wo))
                workOrder = JsonConvert.DeserializeObject<WorkOrderTr>(wo);
        }

        public override string Title
        {
            get { return this["Leases"].ToUpper(); }
        }

        /// <summary>
        /// Offline, the view alerts and closes before any request. If the fetch fails, the tenant
        /// is logged and LeaseCodes is left unassigned.
        /// </summary>
        public override async void Start()
        {
            base.Start();
            IsLoading = true;
            if (!AppGlobal.IsOnline())
            {
                IsLoading = false;
                await userInteraction.AlertAsync(this["NO_INTERNET_SERVICE_ENTRY"], this["Warning"]);
                base.Close(this);
                return;
            }
            try
            {
                leases = await woServiceRepository.GetLeasesByTenant(tenantId);
                LeaseCodes = GetLeaseCodeList(previousLeaseId).ToList();
                IsLoading = false;
            }
            catch (System.Exception ex)
            {
                IsLoading = false;
                Log.Error(ex, "WoService GetLeasesByTenant Failed Tenant={TenantId}", tenantId);
                DisplayErrorDialog(ex.Message, this["Error"]);
            }
        }

        /// <summary>
        /// Unsubscribing before base teardown keeps lease messages from reaching a destroyed view.
        /// The null check makes a repeated call harmless.
        /// </summary>
        public override void IsDestroyed()
        {
            if (leaseToken != null)
            {
                messenger.Unsubscribe<LeaseMessage>(leaseToken);
                leaseToken = null;
            }
            base.IsDestroyed();
        }

        /// <summary>
        /// The keys must match those written in SaveStateToBundle. The rows are rebuilt from the
        /// saved leases and previousLeaseId, so the selection survives.
        /// </summary>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            workOrder = JsonConvert.DeserializeObject<WorkOrderTr>(state.Data["workorder"]);
            tenantId = System.Convert.ToInt32(state.Data["tenantid"]);
            previousLeaseId = System.Convert.ToInt32(state.Data["previousleaseid"]);
            leases = JsonConvert.DeserializeObject<IEnumerable<Mellatra.Employees.Api.Models.Lease>>(state.Data["leases"]);
            LeaseCodes = GetLeaseCodeList(previousLeaseId).ToList();
            base.ReloadFromBundle(state);
        }

        /// <summary>
        /// Every value is stored as a string: objects as JSON and ids through ToString.
        /// </summary>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            bundle.Data["workorder"] = JsonConvert.SerializeObject(workOrder);
            bundle.Data["tenantid"] = tenantId.ToString();
            bundle.Data["previousleaseid"] = previousLeaseId.ToString();
            bundle.Data["leases"] = JsonConvert.SerializeObject(leases);
        }

        #region Properties

        /// <summary>
        /// NoData is recomputed on every assignment, so the value must not be null because Any is
        /// called on it.
        /// </summary>
        public IList<LeaseViewModel> LeaseCodes
        {
            get { return leaseCodes; }
            set
            {
                leaseCodes = value;
                RaisePropertyChanged("LeaseCodes");
                NoData = LeaseCodes.Any() ? false : true;
            }
        }

        public ICommand SelectedLease
        {
            get
            {
                // previousLeaseId is passed as JSON, so 42 becomes "42". The leases are passed
                // already filtered to the tapped code.
                return new MvxCommand<LeaseViewModel>((LeaseViewModel item) =>
                {
                    var filteredLeases = GetFilteredLeases(item.Description).ToList();

                    var parameter = new Dictionary<string, string>();
                    parameter.Add("leaseId", JsonConvert.SerializeObject(previousLeaseId));
                    parameter.Add("leaseCode", item.Description);
                    parameter.Add("leases", JsonConvert.SerializeObject(filteredLeases));
                    parameter.Add("workOrderId", workOrder.ID.ToString());
                    ShowViewModel<FilteredLeaseViewModel>(parameter);
                });
            }
        }

        public ICommand ResetLease
        {
            get { return new MvxCommand(Reset); }
        }

        public bool NoData
        {
            get { return noData; }
            set
            {
                noData = value;
                RaisePropertyChanged(() => NoData);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// The selected code is the ExternalCode of the lease with leaseId, or null if none
        /// matches. Grouping keeps the first lease per code, and every row gets ID 0. For example,
        /// leases 1:"A", 2:"B", 3:"A" with leaseId 3 give rows A (selected) and B. The result is
        /// lazy, and callers materialize it with ToList.
        /// </summary>
        private IEnumerable<LeaseViewModel> GetLeaseCodeList(int leaseId)
        {
            var selectedCode =
                leases.Where(x => x.ID == leaseId)
                    .Select(x => x.ExternalCode)
                    .FirstOrDefault();

            return
                leases.GroupBy(x => x.ExternalCode)
                    .Select(g => g.First()).Select(x => new LeaseViewModel
                    {
                        ID = 0,
                        Description = x.ExternalCode,
                        Selected = x.ExternalCode == selectedCode
                    })
                    .OrderBy(x => x.Description);
        }

        /// <summary>
        /// Sorts by unit code, suite and floor, then by building and property names. The area-lease
        /// names are preferred when present, with the lease names as fallback.
        /// </summary>
        private IEnumerable<Mellatra.Employees.Api.Models.Lease> GetFilteredLeases(string leaseCode)
        {
            return leases.Where(x => x.ExternalCode == leaseCode)
                .OrderBy(x => x.ExternalUnitCode)
                .ThenBy(x => x.Suite)
                .ThenBy(x => x.Floor)
                .ThenBy(x => x.AreaLeaseBuildingName ?? x.LeaseBuildingName)
                .ThenBy(x => x.AreaLeasePropertyName ?? x.LeasePropertyName);
        }

        /// <summary>
        /// The id is recorded even when no fetched lease matches, so later navigation and saved
        /// state use it. Selection flags change only when a matching row is found.
        /// </summary>
        private void OnLeaseSelected(LeaseMessage msg)
        {
            previousLeaseId = msg.LeaseID;
            var selectedLease =
                leases.FirstOrDefault(x => x.ID == msg.LeaseID);
            if (selectedLease != null)
            {
                var selectedCode = selectedLease.ExternalCode;
                var selectedItem = LeaseCodes.FirstOrDefault(x => x.Description == selectedCode);
                int selectedItemIndex = LeaseCodes.IndexOf(selectedItem);
                if (selectedItemIndex >= 0)
                {
                    // Clearing every flag first leaves only the matching row selected.
                    LeaseCodes.Each(x => x.Selected = false);
                    LeaseCodes[selectedItemIndex].Selected = true;
                }
            }
        }

        /// <summary>
        /// On success the view closes. Otherwise each error value is joined with a newline and
        /// shown, and the view stays open.
        /// </summary>
        private async void Reset()
        {
            IsLoading = true;
            var result = await woTrRepository.ResetLease(workOrder.ID);
            IsLoading = false;
            if (result.IsValid)
            {
                base.Close(this);
                return;
            }

            string errorMsg = string.Empty;
            result.Errors.Each(x =>
            {
                errorMsg = errorMsg + x.Value + System.Environment.NewLine;
            });

            userInteraction.Alert(errorMsg, this["Error"]);
        }

        #endregion
    }

    /// <summary>
    /// A row for one lease code. Every setter raises its change notification, even when the value
    /// is the same.
    /// </summary>
    public class LeaseViewModel : MvxViewModel
    {
        private int id;
        private string description;
        private bool selected;

        public int ID
        {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged("ID");
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                RaisePropertyChanged("Description");
            }
        }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                RaisePropertyChanged("Selected");
            }
        }
    }
}
