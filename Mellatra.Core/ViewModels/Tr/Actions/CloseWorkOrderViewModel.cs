/*
 * Closes a work order after showing the time logged and the service amounts. On each resume it
 * requires a connection, then loads the history entries and services. If there are no services, it
 * offers an action sheet instead of totals. DisplayMessage is rebuilt on every read from those
 * loaded collections. Submit saves a closing history event and closes the view only if the save
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Mellatra.Core.Message;
using Mellatra.Core.Models;
using Mellatra.Core.Repositories;
using Mellatra.Core.Views.Tr.Service;
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Serilog;

namespace Mellatra.Core.ViewModels.Tr.Actions
{
    public class CloseWorkOrderViewModel : BaseWorkOrderViewModel, IMenuViewModel
    {
        private readonly IWoHistoryRepository historyRepository;

        /// <summary>
        /// Stays null until BindExtraData loads it, and the time total treats null as zero minutes.
        /// </summary>
        private IEnumerable<WoHistory> histories;

        /// <summary>
        /// Stays null when the work order has no services, so both amount totals read 0.
        /// </summary>
        private IEnumerable<WorkOrderServiceView> services;

        /// <summary>
        /// The messenger must be assigned before the menu view model is created, because the menu
        /// receives this.messenger.
        /// </summary>
        public CloseWorkOrderViewModel(IWoTrRepository woTrRepository, IWoHistoryRepository historyRepository,
            IUserDialogs userInteraction, IMvxMessenger messenger,
            IWorkOrderServiceRepository workOrderServiceRepository)

        {
            this.woTrRepository = woTrRepository;
            this.historyRepository = historyRepository;
            this.messenger = messenger;
            this.userInteraction = userInteraction;
            woServiceRepository = workOrderServiceRepository;
            MenuView = new WoMenuViewModel(WoMenuSelection.None, this.messenger);
        }

        public IMvxViewModel MenuView { get; private set; }
        /// <summary>
        /// This is recomputed on every read from the loaded histories and services. Views see new
        /// values only when DisplayMessage is raised.
        /// </summary>
        public string DisplayMessage
        {
            get
            {
                TimeTaken time = GetTotalTimeTaken();
                string message = string.Format(this["TotalTimeTaken"], time.Hours, time.Minutes);
                // The setting is cast to int, and any value of 1 or more adds the billable and
                // non-billable lines.
                int showDollarValue = (int)AppGlobal.User.ShowServiceDollarValues;

                if (showDollarValue >= 1)
                {
                    // The line breaks are passed as format arguments, so the localized template
                    // decides where they fall. The amounts are formatted with the current culture.
                    message += string.Format(System.Globalization.CultureInfo.CurrentCulture, this["BillableAmounts"], System.Environment.NewLine, TotalBillable(), System.Environment.NewLine, TotalNonBillable());
                }

                return message;
            }
        }



        /// <summary>
        /// Cancel closes this view without saving anything.
        /// </summary>
        public System.Windows.Input.ICommand Cancel
        {
            get { return new MvxCommand(() => base.Close(this)); }
        }

        public System.Windows.Input.ICommand Submit
        {
            get { return new MvxCommand(SaveHistory); }
        }

        /// <summary>
        /// The woId entry must hold an integer string, or Convert.ToInt32 throws.
        /// </summary>
        public void Init(IMvxBundle parameters)
        {
            WorkOrderID = System.Convert.ToInt32(parameters.Data["woId"]);
        }

        /// <summary>
        /// This runs on every resume. Offline, the user is alerted, the view closes and no data is
        /// loaded.
        /// </summary>
        public override async void IsResumed()
        {
            base.IsResumed();
            if (!AppGlobal.IsOnline())
            {
                await userInteraction.AlertAsync(this["NO_INTERNET_CLOSE_WORKORDER"], this["Warning"]);
                base.Close(this);
                return;
            }

            await DataBind();
        }

        /// <summary>
        /// Binds the menu to the current WorkOrder, then loads the histories before the services.
        /// Both requests use WorkOrder.ID.
        /// </summary>
        protected override async Task BindExtraData()
        {
            (MenuView as WoMenuViewModel).BindWorkOrder(WorkOrder);
            IsLoading = true;
            histories = await historyRepository.GetByWorkOrder(WorkOrder.ID);
            var srvList = await woServiceRepository.GetByWorkOrder(WorkOrder.ID);
            // With no services, loading is cleared and the user picks from three options.
            // DisplayMessage is not raised on this path.
            if (srvList == null || !srvList.Any())
            {
                IsLoading = false;
                userInteraction.ActionSheet(new ActionSheetConfig()
                {
                    Options = new List<ActionSheetOption>()
                    {
                        new ActionSheetOption(this["NoBillableServices"], () => AddNoBillables()),
                        new ActionSheetOption(this["AddServices"], () => ShowWorkOrderServiceList()),
                        new ActionSheetOption(this["CANCEL"], () => Exit()),
                    },
                    Title = this["NO_SERVICES_ADDED"]
                });

                return;
            }

            // The LINQ Select is deferred, so this mapping runs again each time services is
            // enumerated, once for each total.
            services = srvList.Select(
                x =>
                    new WorkOrderServiceView()
                    {
                        ID = x.ID,
                        Description = x.Description,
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
                        ServiceIsBillable = x.ServiceIsBillable
                    });
            // Tells the bound view to re-read the totals now that both collections are loaded.
            RaisePropertyChanged("DisplayMessage");
            IsLoading = false;
        }

        /// <summary>
        /// Adds up the TimeTaken of every history entry; for example, 30 and 95 give 125 minutes,
        /// which FromTotalMinutes turns into hours and minutes.
        /// </summary>
        private TimeTaken GetTotalTimeTaken()
        {
            int totalTimeTakenMinutes = 0;
            if (histories != null)
            {
                histories.Each(x => totalTimeTakenMinutes += x.TimeTaken);
            }

            return TimeTaken.FromTotalMinutes(totalTimeTakenMinutes);
        }

        /// <summary>
        /// Sums Total over the services flagged IsBillable; for example, billable totals 100.5 and
        /// 20 give 120.5. TotalNonBillable below sums the rest.
        /// </summary>
        private double TotalBillable()
        {
            double total = 0.0;
            if (services == null)
                return 0;

            services.Where(x => x.IsBillable).Each(x => { total = total + x.Total; });

            return total;
        }

        private double TotalNonBillable()
        {
            double total = 0.0;
            if (services == null)
                return 0;
            services.Where(x => !x.IsBillable).Each(x => { total = total + x.Total; });
            return total;
        }

        /// <summary>
        /// The using block disposes the loading indicator on every path, including errors.
        /// </summary>
        private async void AddNoBillables()
        {
            using (userInteraction.Loading())
            {
                try
                {
                    var result = await woServiceRepository.SaveNotBillable(WorkOrderID);
                    // Each error value is followed by a newline, and the view closes after the
                    // dialog is awaited.
                    if (!result.IsValid)
                    {
                        string errorMsgs = string.Empty;
                        result.Errors.Each(x =>
                        {
                            errorMsgs = errorMsgs + x.Value + System.Environment.NewLine;
                        });
                        await DisplayErrorDialogAsync(errorMsgs, "");
                        base.Close(this);
                    }
                    // This is raised whether or not the save was valid.
                    RaisePropertyChanged("DisplayMessage");
                }
                catch(Exception ex)
                {
                    // On an exception the details go to the log, and the user sees only the
                    // localized server error before the view closes.
                    Log.Error(ex, "AddNoBillables Failed WoID={WorkOrderId}", WorkOrder.ID);
                    DisplayErrorDialog(this["ServerError"], this["Error"]);
                    base.Close(this);
                }
            }
        }

        /// <summary>
        /// Publishes a request for the Services menu selection for this work order, for whatever
        /// subscribes to WoActionMessage.
        /// </summary>
        private void ShowWorkOrderServiceList()
        {
            messenger.Publish(new WoActionMessage(this)
            {
                Selection = WoMenuSelection.Services,
                WorkOrder = WorkOrder
            });
        }

        /// <summary>
        /// The cancel option publishes the Details selection instead of closing the view directly.
        /// </summary>
        private void Exit()
        {
            messenger.Publish(new WoActionMessage(this)
            {
                Selection = WoMenuSelection.Details,
                WorkOrder = WorkOrder
            });
        }

        /// <summary>
        /// Saves a WorkOrderClosed history entry with EmployeeID 0 and empty notes. The view closes
        /// only when the result is valid; otherwise the joined error values are shown and the view
        /// stays open.
        /// </summary>
        private async void SaveHistory()
        {
            IsLoading = true;
            try
            {
                var saveResult = await historyRepository.Save(new WoHistory()
                {
                    Event = WoHistoryEvent.WorkOrderClosed,
                    WorkOrderID = WorkOrder.ID,
                    EmployeeID = 0,
                    Notes = string.Empty
                });
                IsLoading = false;
                if (saveResult.IsValid)
                {
                    base.Close(this);
                    return;
                }
                string errorMsg = string.Empty;
                saveResult.Errors.Each(x =>
                {
                    errorMsg = errorMsg + x.Value + System.Environment.NewLine;
                });
                DisplayErrorDialog(errorMsg, this["Error"]);
            }
            catch (System.Exception ex)
            {
                IsLoading = false;
                Log.Error(ex, "SaveHistory Failed WoID={WorkOrderId} Event={Event}", WorkOrder.ID, WoHistoryEvent.WorkOrderClosed);
                // The exception message and stack trace are shown together in the dialog.
                DisplayErrorDialog(ex.Message + System.Environment.NewLine + ex.StackTrace, this["Error"]);
            }
        }

        public void SetMenuSelection()
        {
            (MenuView as WoMenuViewModel).SetSelection(0);
        }
    }
}
