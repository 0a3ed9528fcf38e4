/*
 * Base view model for a screen that shows one work order, and keeps it current while incoming data
 * sync runs. DataBind loads the order by WorkOrderID and closes the screen if the order's property
 * hides services on mobile. Otherwise it lets the subclass load more through BindExtraData, then
 * publishes a WoMessage. While the screen is resumed it listens to AppGlobal.DataSync and calls
 * DataBind again when a synced record belongs to this order. IsBinding stops that handler from
 * acting during a bind. The order and its ID are saved to and restored from the navigation bundle.
 */
using Acr.UserDialogs;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Mellatra.Core.ViewModels.Tr
{
    public abstract class BaseWorkOrderViewModel : BaseViewModel
    {
        protected IWorkOrderServiceRepository woServiceRepository;
        protected IWoTrRepository woTrRepository;
        /// <summary>
        /// Set by DataBind before the fetch and checked first by OnIncomingDataSync, so sync events
        /// that arrive mid-bind are dropped.
        /// </summary>
        protected bool IsBinding;
        private WorkOrderTr workOrder;
        private bool isAssigned;
        private string DUE_DATE_FORMAT = AppGlobal.Resources.GetString("Due_Date_Locale");
        private string COMPLETED_DATE_FORMAT = AppGlobal.Resources.GetString("Comppleted_Date_Locale");

        protected int WorkOrderID { get; set; }

        /// <summary>
        /// The display properties are computed from the order on each read, not stored, so the
        /// setter must raise change notifications for every one of them. Their getters read
        /// WorkOrder directly, so it has to be set before the view reads them.
        /// </summary>
        public WorkOrderTr WorkOrder
        {
            get
            {
                return workOrder;
            }
            set
            {
                workOrder = value;
                this.RaisePropertyChanged(() => WorkOrder);
                this.RaisePropertyChanged(() => Location);
                this.RaisePropertyChanged(() => DueDate);
                this.RaisePropertyChanged(() => WoCompleted);
                this.RaisePropertyChanged(() => IsAssigned);
                this.RaisePropertyChanged(() => HasAttachments);
                this.RaisePropertyChanged(() => EmployeeAssignedDrawable);
            }
        }
        public bool IsAssigned
        {
            get
            {
                return WorkOrder.EmployeeAssignedID > 0;
            }
        }
        public bool WoCompleted
        {
            get
            {
                return WorkOrder.Status == WorkOrderStatus.Completed;
            }
        }
        public string DueDate
        {
            get
            {
                // Completed orders show DateCompleted in the completed format; every other status
                // shows DateScheduled in the due format.
                var format = WoCompleted ? COMPLETED_DATE_FORMAT : DUE_DATE_FORMAT;
                return string.Format(format, WoCompleted ? WorkOrder.DateCompleted : WorkOrder.DateScheduled);

            }
        }
        public bool HasAttachments
        {
            get
            {
                return WorkOrder.AttachmentCount > 0;
            }
        }
        public string Location
        {
            get
            {
                // Floor and suite are appended only when non-empty, so building "A", floor "3" and
                // no suite gives "A - 3".
                string loc = WorkOrder.BuildingName;

                if (!string.IsNullOrEmpty(WorkOrder.Floor)) loc += " - " + WorkOrder.Floor;
                if (!string.IsNullOrEmpty(WorkOrder.Suite)) loc += " - " + WorkOrder.Suite;

                return loc;
            }
        }
        
        public string EmployeeAssignedDrawable
        {
            get
            {
                return WorkOrder.IsAssignedToPool ? "assign_icon" : "assign_single_icon";
            }
        }

        public override void IsResumed()
        {
            // Subscribing on resume and unsubscribing on pause limits sync handling to the visible
            // screen. The two calls must stay paired, or the handler is attached twice and runs
            // twice per event.
            AppGlobal.DataSync += OnIncomingDataSync;
        }

        public override void IsPaused()
        {
            AppGlobal.DataSync -= OnIncomingDataSync;
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // The ID is stored as a string under "WorkOrderId" by SaveStateToBundle and converted
            // back here, while the order itself goes through the bundle's Read/Write.
            WorkOrderID = Convert.ToInt32(state.Data["WorkOrderId"]);
            WorkOrder = state.Read<WorkOrderTr>();
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            bundle.Write(WorkOrder);
            bundle.Data["WorkOrderId"] = WorkOrderID.ToString();
        }

        protected virtual async Task DataBind()
        {
            IsBinding = true;
            WorkOrder = await woTrRepository.GetByID(WorkOrderID);

            // When the property hides services on mobile, the error dialog is awaited before the
            // screen closes, and the extra data and message steps are skipped.
            if (!WorkOrder.PropertyShowServicesOnMobile)
            {
                await DisplayErrorDialogAsync(this["NO_SERVICES_AT_PROPERTY"], "");
                Close(this);
                return;
            }

            // Subclass data loads only after the order is in place and has passed the services
            // check, and before other listeners are told about it.
            await BindExtraData();

            oo.Publish(new Message.WoMessage(this)
            {
                WorkOrder = WorkOrder
            });
             
            IsBinding = false;
        }
       
        private void OnIncomingDataSync(object sender, DataSyncEventArgs e)
        {
            // Outgoing syncs are ignored, and so are incoming ones that arrive while a bind is
            // running.
            if (IsBinding || e.Direction != DataSyncDirection.Incoming) return;

            var rebind = false;

            if (e.ObjectType == typeof(WorkOrderTr))
            {
                // A deleted order gets an alert whose OK closes the screen, with no rebind.
                if (IsThisWoBeingRemoved(e))
                {
                    userInteraction.Alert(new AlertConfig()
                    {
                        Message = this["WORK_ORDER_REMOVED_MSG"],
                        OnOk = () => Close(this)
                    });
                }
                else
                {
                    rebind = IsThisWoSync(e);
                }
            }
            else if (e.ObjectType == typeof(FileAttachment))
            {
                rebind = IsThisWoAttachmentSync(e);
            }
            else if (e.ObjectType == typeof(WoHistory))
            {
                rebind = IsThisWoHistorySync(e);
            }
            else if (e.ObjectType == typeof(Mellatra.Employees.Api.Models.Message))
            {
                rebind = IsThisWoMessageSync(e);
            }

            if (rebind)
            {
                // The handler is void, so DataBind is not awaited. The continuation runs only on
                // failure. It clears IsBinding so later syncs are not ignored for good, and marks
                // the exception handled so it does not go unobserved.
                DataBind().ContinueWith(t =>
                {
                    IsBinding = false;
                    t.Exception.Handle(ex => true);
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        private bool IsThisWoBeingRemoved(DataSyncEventArgs e)
        {
            // The delete count is checked before scanning the deleted IDs for this order's ID.
            return e.Deletes > 0 && e.DeletedIds.Any(x => x == WorkOrder.ID);
        }

        private bool IsThisWoSync(DataSyncEventArgs e)
        {
            if (e.Updates == 0) return false;

            return e.ObjectsUpdated.Cast<WorkOrderTr>().Any(x => x.ID == WorkOrder.ID);
        }

        private bool IsThisWoAttachmentSync(DataSyncEventArgs e)
        {
            // Any attachment deletion triggers a rebind, because this check does not look at which
            // order the deleted attachment belonged to.
            if (e.Deletes > 0) return true;

            return  e.ObjectsUpdated.Cast<FileAttachment>().Any(x => x.WorkOrderID == WorkOrder.ID) ||
                    e.ObjectsCreated.Cast<FileAttachment>().Any(x => x.WorkOrderID == WorkOrder.ID);
        }

        private bool IsThisWoHistorySync(DataSyncEventArgs e)
        {
            return  e.ObjectsUpdated.Cast<WoHistory>().Any(x => x.WorkOrderID == WorkOrder.ID) ||
                    e.ObjectsCreated.Cast<WoHistory>().Any(x => x.WorkOrderID == WorkOrder.ID);
        }

        private bool IsThisWoMessageSync(DataSyncEventArgs e)
        {
            // A message counts if it points at this order or at the request the order came from.
            return  e.ObjectsUpdated.Cast<Mellatra.Employees.Api.Models.Message>().Any(x => x.WorkOrderID == WorkOrder.ID || x.RequestID == WorkOrder.RequestID) ||
                    e.ObjectsCreated.Cast<Mellatra.Employees.Api.Models.Message>().Any(x => x.WorkOrderID == WorkOrder.ID || x.RequestID == WorkOrder.RequestID);
        }

        /// <summary>
        /// Implemented by each screen to load its own data for the current WorkOrder during
        /// DataBind.
        /// </summary>
        protected abstract Task BindExtraData();
    }
}
