/*
 * Lets the user pick one lease for a work order and saves that choice. Init parses the string
 * arguments: a lease id, a code, a JSON lease list and a work order id. Start turns the lease list
 * into rows with readable descriptions and marks the row matching the incoming lease id.
 * LeaseSelected clears every row and marks the tapped one. SelectLease sends the chosen row's ID
 * to the repository and, on success, publishes a LeaseMessage and closes; the bundle methods save
 * and restore the same state under fixed keys.
 */
namespace Mellatra.Core.ViewModels.Tr.Lease
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using Mellatra.Core.Message;
    using Mellatra.Core.Repositories;
    using Mellatra.Employees.Api.Models;
    using Cirrious.MvvmCross.Plugins.Messenger;
    using Cirrious.MvvmCross.ViewModels;
    using Newtonsoft.Json;
    using Serilog;

    public class FilteredLeaseViewModel : BaseViewModel
    {
        private readonly IWoTrRepository woTrRepository;

        /// <summary>
        /// Lease id the screen opened with; Start and ReloadFromBundle mark the row with this id as
        /// Selected.
        /// </summary>
        private int leaseId;

        /// <summary>
        /// Leases to choose from, deserialized from JSON in Init or the bundle; Start and
        /// ReloadFromBundle call Select on it, so it must be non-null by then.
        /// </summary>
        private IEnumerable<Lease> leases;

        /// <summary>
        /// Row the user has chosen, whose ID UpdateLeaseSelection sends. It stays null until
        /// SetSelectedLease finds a pre-selected row or LeaseSelected runs.
        /// </summary>
        private LeaseViewModel selectedLeaseView;

        private int workOrderId;

        private IList<LeaseViewModel> leaseViews;

        private string leaseCode;

        public FilteredLeaseViewModel(IUserDialogs userInteraction, IMvxMessenger messenger, IWoTrRepository woTrRepository)
        {
            this.userInteraction = userInteraction;
            this.oo = messenger;
            this.woTrRepository = woTrRepository;
        }

        /// <summary>
        /// All arguments arrive as strings, and each is applied only when non-empty, so a missing
        /// one leaves its field at 0 or null. leaseId is read as a JSON number and workOrderId with
        /// Convert.ToInt32; both throw on non-numeric text.
        /// </summary>
        public void Init(string leaseId, string leaseCode, string leases, string workOrderId)
        {
            if (!string.IsNullOrEmpty(leaseId))
            {
                this.leaseId = JsonConvert.DeserializeObject<int>(leaseId);
            }

            if (!string.IsNullOrEmpty(leaseCode))
            {
                this.LeaseCode = leaseCode;
            }

            if (!string.IsNullOrEmpty(leases))
            {
                this.leases = JsonConvert.DeserializeObject<IEnumerable<Lease>>(leases);
            }

            if (!string.IsNullOrEmpty(workOrderId))
            {
                this.workOrderId = Convert.ToInt32(workOrderId);
            }
        }

        public override string Title
        {
            get
            {
                return this["Leases"].ToUpper();
            }
        }

        public override void Start()
        {
            base.Start();

            // A row is Selected when its ID equals leaseId, so at most the rows carrying that id
            // start selected; LeaseViews must be assigned before SetSelectedLease scans it.
            this.LeaseViews = leases.Select(x => new LeaseViewModel
            {
                ID = x.ID,
                Description = AssembleLeaseViews(x),
                Selected = x.ID == leaseId
            }).ToList();

            SetSelectedLease();

            // Replaces any code passed to Init with the label plus the first lease's ExternalCode;
            // with an empty list FirstOrDefault yields null and the text is just the label, a
            // colon and a space.
            this.LeaseCode = string.Format("{0}: {1}", this["LeaseCode"], leases.Select(x => x.ExternalCode).FirstOrDefault());
        }

        /// <summary>
        /// Reads the keys SaveStateToBundle writes. Row flags are rebuilt from leaseId, while
        /// selectedLeaseView is restored as its own deserialized object rather than taken from the
        /// rebuilt rows.
        /// </summary>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            this.workOrderId = Convert.ToInt32(state.Data["workorderid"]);
            this.leaseId = Convert.ToInt32(state.Data["leaseid"]);
            this.LeaseCode = (state.Data["leasecode"]);
            this.leases = JsonConvert.DeserializeObject<IEnumerable<Lease>>(state.Data["leases"]);
            this.selectedLeaseView = JsonConvert.DeserializeObject<LeaseViewModel>(state.Data["selectedlease"]);
            this.LeaseViews = leases.Select(x => new LeaseViewModel
            {
                ID = x.ID,
                Description = AssembleLeaseViews(x),
                Selected = x.ID == leaseId
            }).ToList();
        }

        /// <summary>
        /// Keys must match those read in ReloadFromBundle; the lease list and the chosen row are
        /// stored as JSON strings, the ids as decimal text.
        /// </summary>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            bundle.Data["workorderid"] = this.workOrderId.ToString();
            bundle.Data["leaseid"] = this.leaseId.ToString();
            bundle.Data["leasecode"] = this.leaseCode;
            bundle.Data["leases"] = JsonConvert.SerializeObject(this.leases);
            bundle.Data["selectedlease"] = JsonConvert.SerializeObject(this.selectedLeaseView);
        }

        public IList<LeaseViewModel> LeaseViews
        {
            get
            {
                return leaseViews;
            }

            set
            {
                leaseViews = value;
                RaisePropertyChanged(() => this.LeaseViews);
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
                RaisePropertyChanged(() => this.LeaseCode);
            }
        }

        public ICommand SelectLease
        {
            get
            {
                return new MvxCommand(() => UpdateLeaseSelection());
            }
        }

        /// <summary>
        /// Clears every row's flag, then marks the row at item's position, so one row ends up
        /// selected. The position comes from IndexOf on LeaseViews, so item has to be one of those
        /// rows. Raising LeaseViews afterwards makes the view redraw the flags.
        /// </summary>
        public ICommand LeaseSelected
        {
            get
            {
                return new MvxCommand<LeaseViewModel>(item =>
                {
                    LeaseViews.Each(x => x.Selected = false);
                    var index = LeaseViews.IndexOf(item);
                    LeaseViews[index].Selected = true;
                    this.selectedLeaseView = LeaseViews[index];

                    RaisePropertyChanged(() => this.LeaseViews);
                });
            }
        }

        /// <summary>
        /// Joins the lease's location parts, skipping empty ones, and prefers the area names over
        /// the lease names for building and property. For example, unit code U1, suite 200, floor
        /// 2, area building B and property P give "&lt;UnitCode text&gt; U1 | 200 &gt; 2 &gt; B
        /// &gt; P"; without a property the text ends in " &gt; ".
        /// </summary>
        private string AssembleLeaseViews(Lease lease)
        {
            var assembledLease = string.Empty;

            if (!string.IsNullOrEmpty(lease.ExternalUnitCode))
            {
                assembledLease = string.Format("{0}{1}{2} | ", this["UnitCode"], " ", lease.ExternalUnitCode);
            }

            if (!string.IsNullOrEmpty(lease.Suite))
            {
                assembledLease += lease.Suite + " > ";
            }

            if (!string.IsNullOrEmpty(lease.Floor))
            {
                assembledLease += lease.Floor + " > ";
            }

            if (!string.IsNullOrEmpty(lease.LeaseBuildingName) || !string.IsNullOrEmpty(lease.AreaLeaseBuildingName))
            {
                assembledLease += (string.IsNullOrEmpty(lease.AreaLeaseBuildingName) ? lease.LeaseBuildingName : lease.AreaLeaseBuildingName) + " > ";
            }

            if (!string.IsNullOrEmpty(lease.LeasePropertyName) || !string.IsNullOrEmpty(lease.AreaLeasePropertyName))
            {
                assembledLease += string.IsNullOrEmpty(lease.AreaLeasePropertyName) ? lease.LeasePropertyName : lease.AreaLeasePropertyName;
            }

            return assembledLease;
        }

        /// <summary>
        /// Without a chosen row whose ID is positive it only shows an alert. Otherwise it sends the
        /// work order and lease IDs to the repository. A valid result publishes a LeaseMessage
        /// carrying the lease ID and closes the view; an invalid one shows every error value, one
        /// per line.
        /// </summary>
        private async Task UpdateLeaseSelection()
        {
            try
            {
                if (selectedLeaseView == null || selectedLeaseView.ID <= 0)
                {
                    await this.userInteraction.AlertAsync(this["SELECT_LEASE_FIRST"]);
                    return;
                }

                IsLoading = true;

                var leasearg = new LeaseArgs()
                {
                    WorkOrderID = this.workOrderId,
                    LeaseID = this.selectedLeaseView.ID
                };
                var result = await this.woTrRepository.UpdateLease(leasearg);

                IsLoading = false;

                if (result.IsValid)
                {
                    this.oo.Publish(new LeaseMessage(this)
                    {
                        LeaseID = this.selectedLeaseView.ID
                    });
                    Close(this);
                }
                else
                {
                    var errormsg = string.Empty;

                    result.Errors.Each(x =>
                    {
                        errormsg += x.Value + Environment.NewLine;
                    });

                    DisplayErrorDialog(errormsg, this["Error"]);
                }
            }
            catch (Exception ex)
            {
                // IsLoading is reset here too, because an exception from UpdateLease skips the
                // reset that follows the await.
                IsLoading = false;
                Log.Error(
                    ex,
                    "UpdateLeaseSelection Failed LeaseID={LeaseId} WoID={WorkOrderId}",
                    this.selectedLeaseView.ID,
                    this.workOrderId);
                DisplayErrorDialog(ex.StackTrace, this["Error"]);
            }
        }

        /// <summary>
        /// Takes the first Selected row; if none is selected, selectedLeaseView keeps whatever
        /// value it already had.
        /// </summary>
        private void SetSelectedLease()
        {
            for (var i = 0; i < LeaseViews.Count; i++)
            {
                if (LeaseViews[i].Selected)
                {
                    this.selectedLeaseView = LeaseViews[i];
                    break;
                }
            }
        }
    }
}
