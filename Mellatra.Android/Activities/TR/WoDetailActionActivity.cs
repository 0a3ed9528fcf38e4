/*
 * Records one history action on a work order, chosen by the "WoHistoryEvent" intent extra that the
 * static StartActivity sets along with the work order ID. OnCreate finds the views and shows the
 * assignee and time-taken sections only for events that use them. The BindWorkOrder override then
 * fills in the assignee, the notes and the time or service totals. Submit either sends an
 * assign-and-dispatch request or saves a new history record, and OnHistorySave picks the next
 * screen; for Completed it may chain a second save that closes the order. The fields historyEvent,
 * empData and warningDisplayed carry state between these asynchronous callbacks.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AS.Google.Analytics.Droid;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.ViewModels;
using System.Linq;
using Mellatra.Core.Views.Tr;
using Mellatra.Core.Views.Tr.Service;

namespace Mellatra.Android.Activities.TR
{   
    /// <summary>
    /// Runs in portrait only and handles orientation and keyboard changes itself instead of being
    /// recreated; the soft keyboard starts hidden.
    /// </summary>
    [Activity(
        ScreenOrientation = ScreenOrientation.Portrait
        , ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden
        , WindowSoftInputMode = SoftInput.StateHidden)]
    public class WoDetailActionActivity : AbstractTrWoActivity
	{
        /// <summary>
        /// The employee the action is recorded against, starting as ID 0 with an empty name; the
        /// picker callback replaces the whole object, while BindWorkOrder overwrites its ID and
        /// Name in place.
        /// </summary>
        private GenericListView empData = new GenericListView { ID = 0, Name = string.Empty };
        
        private LinearLayout assigneePickerLayout;
        private AssigneeView assigneeView;
        private TextView assigneeText;
        private TextView totalTimeTakenText;
        /// <summary>
        /// The picker's save callback only updates the label; CreateNewAction reads the submitted
        /// minutes from its result field.
        /// </summary>
        private TimePickerDialog timeTakenInput;
		private LinearLayout timeTakenLayout;
		private LinearLayout totalTimeTakenLayout;
		private TextView timeTakenText;
        private EditText noteText;
		private CheckBox closeWoCheckBox;
		private TextView actionSubmitBtn;
        private TextView actionCancelBtn;
        /// <summary>
        /// Read from the intent; it decides which sections are visible, which save call is made,
        /// which draft key is used and where the screen goes after saving.
        /// </summary>
        private WoHistoryEvent historyEvent;
        private double totalServiceAmount;
        /// <summary>
        /// Set when the no-services dialog is shown and cleared again in ServiceChoice.
        /// </summary>
        private bool warningDisplayed;

	    protected override void OnCreate(Bundle bundle)
        {   
            // The layout is assigned before base.OnCreate runs, so it is in place for the base
            // setup.
            contentLayout = Resource.Layout.WoDetailAction;
            base.OnCreate(bundle);
            historyEvent = UiHelper.GetEnumExtra<WoHistoryEvent>(Intent, "WoHistoryEvent");
            // The menu item to highlight is the enum's integer value.
            SetDefaultMenuItem((int)historyEvent);

            SetHeaderTitle(AppGlobal.Resources.GetString(historyEvent).ToUpper());

            actionCancelBtn = FindViewById<TextView>(Resource.Id.cancelBtn);
            actionSubmitBtn = FindViewById<TextView>(Resource.Id.saveBtn);

            assigneePickerLayout = FindViewById<LinearLayout>(Resource.Id.assigneeLayout);
            assigneeText = FindViewById<TextView>(Resource.Id.assigneeText);
            totalTimeTakenText = FindViewById<TextView>(Resource.Id.totalTimeTakenText);
            totalTimeTakenLayout = FindViewById<LinearLayout>(Resource.Id.totalTimeTakenLayout);
            timeTakenLayout = FindViewById<LinearLayout>(Resource.Id.timeTakenLayout);
            timeTakenText = FindViewById<TextView>(Resource.Id.timeTakenText);
            timeTakenInput = new TimePickerDialog(this, 0, false);

            timeTakenInput.SetOnSave(x => timeTakenText.Text = x.ToString());
            
			noteText = FindViewById<EditText>(Resource.Id.notesText);
            noteText.LongClickable = false;
            // Removing the handler before adding it keeps at most one subscription of it on the
            // EditText.
            noteText.AfterTextChanged -= notesText_AfterTextChanged;
            noteText.AfterTextChanged += notesText_AfterTextChanged;
            closeWoCheckBox = FindViewById<CheckBox>(Resource.Id.closeWoCheckbox);
            closeWoCheckBox.Text = AppGlobal.Resources.GetString("Close_Work_Order");
			
            // The assignee picker appears for events that allow time taken and also for Assign,
            // while the time rows appear only for events that allow time taken.
            assigneePickerLayout.Visibility = (historyEvent.IsTimeTakenAvailable() || historyEvent == WoHistoryEvent.Assign).ToVisibility(true);
            timeTakenLayout.Visibility = historyEvent.IsTimeTakenAvailable().ToVisibility(true);
            // The total-time row follows the time-taken row, so both are shown or hidden together.
            totalTimeTakenLayout.Visibility = timeTakenLayout.Visibility;

            FindViewById<TextView>(Resource.Id.labelTimeTaken).Text = AppGlobal.Resources.GetString("TimeTaken");
            FindViewById<TextView>(Resource.Id.labelEmployee).Text = AppGlobal.Resources.GetString("caption_employee");
            FindViewById<TextView>(Resource.Id.labelNotes).Text = AppGlobal.Resources.GetString("caption_note");
            FindViewById<TextView>(Resource.Id.saveBtn).Text = AppGlobal.Resources.GetString("button_submit");
            FindViewById<TextView>(Resource.Id.cancelBtn).Text = AppGlobal.Resources.GetString("button_cancel");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Handlers are attached here and detached in OnPause, so clicks are only handled while
            // the screen is in the foreground and are never subscribed twice after a pause and
            // resume.
            actionCancelBtn.Click += OnCancelClick;
            actionSubmitBtn.Click += OnSubmitClick;
			timeTakenLayout.Click += OnTimeTakenEdit;
			assigneePickerLayout.Click += OnAssigneeLayoutClick;
            
            actionSubmitBtn.RequestFocus();
        }

        protected override void OnPause()
        {
            base.OnPause();
            actionCancelBtn.Click -= OnCancelClick;
            actionSubmitBtn.Click -= OnSubmitClick;
			timeTakenLayout.Click -= OnTimeTakenEdit;
			assigneePickerLayout.Click -= OnAssigneeLayoutClick;
        }

        /// <summary>
        /// Runs with the loaded work order. For Assign, the notes start from the order's
        /// instructions; for Completed and TimeTaken, they come from a saved draft instead.
        /// </summary>
        protected override void BindWorkOrder(WorkOrderTr wo)
        {
            base.BindWorkOrder(wo);

            if (historyEvent == WoHistoryEvent.Assign)
            {
                noteText.Text = wo.Instructions;
            }

            // The picker is built only once; choosing an employee replaces empData and shows the
            // new name.
            if (null == assigneeView)
            {
                assigneeView = new AssigneeView(this, wo.PropertyID, x =>
                {
                    empData = x;
                    assigneeText.Text = x.Name;
                }, Module.TR);
            }
            
            // Assign keeps the current assignee when one exists (ID above 0); otherwise empData
            // stays as it was. Every other event is recorded against the signed-in user.
            if (historyEvent == WoHistoryEvent.Assign)
            {
                if (WorkOrder.EmployeeAssignedID > 0)
                {   
                 empData.ID = WorkOrder.EmployeeAssignedID;
                 empData.Name = WorkOrder.GetEmployeeAssignedName();
                }
            }
            else
            {   
                empData.ID = AppGlobal.User.EmployeeID;
                empData.Name = AppGlobal.User.RealName;
            }

            assigneeText.Text = empData.Name;

            TimeTakenBind();

            if (historyEvent == WoHistoryEvent.Completed)
            {
                // Drafts are keyed by work order ID plus the event name, so order 512 uses
                // "512Completed". Setting the text here fires AfterTextChanged, which writes the
                // same draft back, or removes it if the text is empty.
                noteText.Text = AppGlobal.NoteDraft.GetNoteDraft($"{WorkOrderID}Completed");
            }
            if (historyEvent == WoHistoryEvent.TimeTaken)
            {
                noteText.Text = AppGlobal.NoteDraft.GetNoteDraft($"{WorkOrderID}TimeTaken");
            }
        }
        
        /// <summary>
        /// Handles the no-services dialog: item 0 marks the order as not billable, item 1 opens the
        /// services screen, and item 2 (Cancel) only dismisses the dialog.
        /// </summary>
        private void ServiceChoice(object sender,DialogClickEventArgs dialogClickEventArgs) 
        {
            var alert = (AlertDialog)sender;
            alert.Dismiss();
            warningDisplayed = false;
            switch (dialogClickEventArgs.Which)
            {
                case 0:
                    AddNotBillable();
                    break;

                case 1:
                    LoadServicesView();
                    break;
            }
        }

        private void OnTimeTakenEdit(object sender, EventArgs e)
        {
            timeTakenInput.Show();
        }

		/// <summary>
		/// Refreshes the label from empData before opening the picker; the pool tab is offered only
		/// for events that allow pool assignment.
		/// </summary>
		private void OnAssigneeLayoutClick(object sender, EventArgs e)
		{
			assigneeText.Text = empData.Name;
            assigneeView.Show();
		    assigneeView.ShowPoolTab = historyEvent.IsPoolAssignable();
		}

		/// <summary>
		/// Removes the note draft for Completed or TimeTaken so it is not restored next time, then
		/// returns to the work order detail screen.
		/// </summary>
		private void OnCancelClick(object sender, EventArgs e)
		{   
            switch (historyEvent)
            {
                case WoHistoryEvent.Completed:
                    AppGlobal.NoteDraft.RemoveNoteDraft($"{WorkOrderID}Completed");
                    break;
                case WoHistoryEvent.TimeTaken:
                    AppGlobal.NoteDraft.RemoveNoteDraft($"{WorkOrderID}TimeTaken");
                    break;
            }
            
		    Finish();
            StartActivity(WoDetailActivity.CreateWoDetailIntent<WoDetailActivity>(this, WorkOrderID));            
		}

        /// <summary>
        /// Assign goes through AssignAndDispatch, which sends the employee and trimmed notes as
        /// instructions; every other event saves the WoHistory built by CreateNewAction. Both paths
        /// finish in OnHistorySave.
        /// </summary>
        private void OnSubmitClick(object sender, EventArgs e)
		{
			GlobalHelper.HideKeyboard(this); 

            if (historyEvent == WoHistoryEvent.Assign)
            {
                UiHelper.DataBindAsync(this,
                                       Data.TrWorkOrders.AssignAndDispatch(
                                           new DispatchArgs()
                                            {
                                                WorkOrderID = WorkOrderID,
                                                EmployeeID = empData.ID,
                                                Instructions = noteText.Text.Trim()
                                            }),
                                       OnHistorySave);
            }
            else 
            {
                UiHelper.DataBindAsync(this, Data.WoHistories.Save(CreateNewAction()), OnHistorySave);
            }

		}

		/// <summary>
		/// On a valid save, the notes are cleared for Assign and TimeTaken; for TimeTaken this
		/// fires AfterTextChanged, which removes the draft. An invalid result shows an error and
		/// leaves the screen open.
		/// </summary>
		private void OnHistorySave(Core.SaveResult result)
		{
			if (result.IsValid)
			{
				TrackTREvents();
                if (historyEvent == WoHistoryEvent.Assign || historyEvent == WoHistoryEvent.TimeTaken)
                {
                    noteText.Text = "";
                }
                // Assign, Delayed, Rejected and Travel simply close the screen. Any other event,
                // such as Start, Accepted or TimeTaken, goes to the history screen.
                switch (historyEvent)
                {
                    case WoHistoryEvent.Assign:
                    case WoHistoryEvent.Delayed:
                    case WoHistoryEvent.Rejected:
                    case WoHistoryEvent.Travel:
                        Finish();
                        break;
                    case WoHistoryEvent.Completed:
                        if (CanCloseWorkOrder() && closeWoCheckBox.Checked)
                        {
                            AddCloseHistory();
                            // Returning here keeps Finish from running before the close save
                            // completes; AddCloseHistory finishes the activity in each of its
                            // callbacks.
                            return;   
                        }
                        Finish();
                        break;
                    default:
                        Finish();
                        StartActivity(WoDetailActivity.CreateWoDetailIntent<WoDetailHistoryActivity>(this, WorkOrderID));                
                        break;
                }
                return;
            }

            GlobalHelper.NotifyGeneralError(this, result);
		}

        /// <summary>
        /// Maps the event to an analytics label. Events without a case leave payload null, and
        /// nothing is sent for them.
        /// </summary>
        private void TrackTREvents()
        {
            string payload = null;

            switch (historyEvent)
            {
                case WoHistoryEvent.Assign:
                    payload = "TR Assign & Dispatch";
                    break;

                case WoHistoryEvent.Delayed:
                    payload = "TR Delay";
                    break;

                case WoHistoryEvent.Travel:
                    payload = "TR Travel";
                    break;

                case WoHistoryEvent.Start:
                    payload = "TR Start";
                    break;

                case WoHistoryEvent.Accepted:
                    payload = "TR Accept";
                    break;

                case WoHistoryEvent.Rejected:
                    payload = "TR Reject";
                    break;

                case WoHistoryEvent.TimeTaken:
                    payload = "TR Time Taken";
                    break;

                case WoHistoryEvent.Completed:
                    payload = "TR Complete";
                    break;
            }

            if(payload != null) GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackEvent("TR Event", payload, AppGlobal.IsOnline());
        }

        /// <summary>
        /// Does nothing for events without time taken. For Completed with services enabled and the
        /// device online, one call returns both the time and the services; otherwise only the total
        /// time is fetched.
        /// </summary>
        private void TimeTakenBind()
        {
            if (historyEvent.IsTimeTakenAvailable())
            {
                if (historyEvent == WoHistoryEvent.Completed && CanAddService() && AppGlobal.IsOnline())
                {
                    UiHelper.DataBindAsync(this, Data.TrWorkOrders.GetActionMessage(WorkOrderID),
                                           x =>
                                           {   
                                               AssembleTimeTakenText(x.TimeTaken, x.Services);
                                               // ServiceCount is refreshed before CanCloseWorkOrder
                                               // is checked, because that check requires at least
                                               // one service.
                                               WorkOrder.ServiceCount = x.Services?.Count() ?? 0;
                                               UpdateServiceCount(WorkOrder.ServiceCount);

                                            var str = AppGlobal.Resources.GetString("Close_Work_Order");
                                               // The checkbox label gets " (#<order number>)"
                                               // appended to the localized text.
                                               closeWoCheckBox.Text = $"{str} (#{WorkOrder.Number})";
                                               closeWoCheckBox.Visibility = historyEvent == WoHistoryEvent.Completed &&
                                                                            CanCloseWorkOrder()
                                                                                ? ViewStates.Visible
                                                                                : ViewStates.Gone;

                                               if (x.Services == null || !x.Services.Any() && !warningDisplayed)
                                               {
                                                   // The dialog cannot be cancelled, so the user must
                                                   // pick one of its three items, which ServiceChoice
                                                   // then handles.
                                                   new AlertDialog.Builder(this)
                                                           .SetTitle(AppGlobal.Resources.GetString("NO_SERVICES_ADDED"))
                                                           .SetItems(new[] { AppGlobal.Resources.GetString("NoBillableServices"), AppGlobal.Resources.GetString("AddServices"), AppGlobal.Resources.GetString("CANCEL") }, ServiceChoice)
                                                           .SetCancelable(false)
                                                           .Show();
                                                   warningDisplayed = true;
                                               }
                                           }
                                    );
                }
                else
                {
                    if (historyEvent == WoHistoryEvent.Completed && CanAddService())
                    {
                        // When offline, completing an order with services enabled shows a
                        // confirmation; one choice does nothing and the other runs
                        // LoadAdditionalDetailView.
                        UiHelper.Confirm(this,
                                         AppGlobal.Resources.GetString("add_service_no_internet_alert"),
                                         () => { },
                                         LoadAdditionalDetailView,
                                         AppGlobal.Resources.GetString("Proceed"),
                                         AppGlobal.Resources.GetString("CANCEL"), "NoInternet");
                    }
                    // This path passes no services, so the text shows only the total time, with no
                    // billable subtotals.
                    UiHelper.DataBindAsync(this, Data.WoHistories.GetTotalTimeTakenForWorkOrder(WorkOrderID),
                                           time =>
                                           {
                                               AssembleTimeTakenText(time);
                                           });
                }

                // This runs at once, before any async callback, using the ServiceCount already
                // known; the online callback sets the visibility again after refreshing the count.
                closeWoCheckBox.Visibility = historyEvent == WoHistoryEvent.Completed &&
                                                          CanCloseWorkOrder()
                                                              ? ViewStates.Visible
                                                              : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Builds the history record for every event except Assign; TimeTaken is set only for
        /// events that allow it, converted to minutes from the picker result.
        /// </summary>
        private WoHistory CreateNewAction()
		{   
            var data =  new WoHistory
                {
                    Event = historyEvent, 
                    WorkOrderID = WorkOrderID, 
                    EmployeeID = empData.ID,
                    Notes = noteText.Text.Trim()
                };

            if (historyEvent.IsTimeTakenAvailable())
            {   
                data.TimeTaken = timeTakenInput.result.ToMinute();
            }

			return data;
		}    

        /// <summary>
        /// The event is stored under the same "WoHistoryEvent" key that OnCreate reads, and the
        /// order ID is stored under "WorkOrderID".
        /// </summary>
        public static void StartActivity(Context context, WoHistoryEvent @event, int workOrderID)
        {   
            var intent = new Intent(context, typeof(WoDetailActionActivity));
            intent.PutExtraEnum("WoHistoryEvent", @event);
            intent.PutExtra("WorkOrderID", workOrderID);
            context.StartActivity(intent);
        }

        private bool CanAddService()
        {
            // Both the property setting and the user's service access, at Read or above, are
            // required.
            return WorkOrder.PropertyShowServicesOnMobile && AppGlobal.User.ShowServices >= FeatureAccessLevel.Read;
        }
        
        /// <summary>
        /// timeTaken is in minutes. For 135, hour = floor(2.25) = 2 and mins = 135 % 60 = 15. The
        /// cast happens before %, so 135.7 also gives 15 minutes.
        /// </summary>
        private void AssembleTimeTakenText(decimal timeTaken, IEnumerable<WorkOrderServiceView> services = null)
        {
            var result = new TimePickerResult(this)
            {
                hour = (int)Math.Floor(timeTaken / 60),
                mins = (int)timeTaken % 60
            };

            var totalTimeTakenText = $"{AppGlobal.Resources.GetString("total_time_taken_Text")} {result}";
            
            // Subtotals are added only when services exist and the user may see dollar values. The
            // resource format receives five arguments: the time text, a newline, the billable sum,
            // a newline, and the non-billable sum.
            if (services != null && services.Any() && AppGlobal.User.ShowServiceDollarValues >= FeatureAccessLevel.Read)
            {
                var billableSubTotal = services.Where(x => x.IsBillable).Sum(x => x.Total);
                var nonBillableSubTotal = services.Where(x => !x.IsBillable).Sum(x => x.Total);
                totalTimeTakenText = string.Format(AppGlobal.Resources.GetString("billable_nonbillable_total_android"),
                    new object[]{
                    totalTimeTakenText,
                    System.Environment.NewLine,
                    billableSubTotal,
                    System.Environment.NewLine,
                    nonBillableSubTotal});                
            }

            // this. is needed because a local variable of the same name shadows the field.
            this.totalTimeTakenText.Text = totalTimeTakenText;
            this.totalTimeTakenText.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Marks the order Completed in memory and saves a Closed event with employee 0 and empty
        /// notes. The activity finishes on success, after the error on an invalid result, and after
        /// the error when the call fails.
        /// </summary>
        private void AddCloseHistory()
        {
            WorkOrder.Status = WorkOrderStatus.Completed;
            var history = new WoHistory
            {
                Event = WoHistoryEvent.Closed,
                WorkOrderID = WorkOrderID,
                EmployeeID = 0,
                Notes = string.Empty
            };
            UiHelper.DataBindAsync(this, Data.WoHistories.Save(history), result =>
            {
                if (result.IsValid)
                {
                    Finish();
                    return;
                }
                GlobalHelper.NotifyGeneralError(this, result, Finish);
            }, 
            true,
            null, () => UiHelper.NotifyError(this, AppGlobal.Resources.GetString("save_error_peltatix"), Finish));
        }

        /// <summary>
        /// Every condition must hold. For example, a user who must set request types, with
        /// RequestTypeID 0 on the order, cannot close it even when all other checks pass.
        /// </summary>
        private bool CanCloseWorkOrder()
        {
            return AppGlobal.User.CanCloseWorkOrder >= Mellatra.Employees.Api.Models.FeatureAccessLevel.Read
                && AppGlobal.User.ShowServices >= FeatureAccessLevel.Read
                && WorkOrder.PropertyShowServicesOnMobile
                && !WorkOrder.IsPendingInvoice
                && WorkOrder.ServiceCount > 0
                && !AppGlobal.User.UsesBillingApproval
                && (!AppGlobal.User.IsRequestTypeRequired || (AppGlobal.User.IsRequestTypeRequired && WorkOrder.RequestTypeID > 0));
        }

        /// <summary>
        /// On success, TimeTakenBind runs again so the services, totals and close option are
        /// refreshed. On an invalid result, each error value is joined with a trailing newline into
        /// one message.
        /// </summary>
        private void AddNotBillable()
        {
            UiHelper.DataBindAsync(this, Data.WoServies.SaveNotBillable(WorkOrderID), result =>
            {
                if (result.IsValid)
                {
                    TimeTakenBind();
                    return;
                }

                string errorMsgs = string.Empty;
                result.Errors.Each(x => errorMsgs += $"{x.Value}{System.Environment.NewLine}");
                UiHelper.NotifyError(this, errorMsgs);
            },
            true,
           null, () => UiHelper.NotifyError(this, AppGlobal.Resources.GetString("save_error_peltatix"), Finish));
        }

        /// <summary>
        /// Saves the draft on every text change and removes it when the text becomes empty; other
        /// events keep no draft.
        /// </summary>
        private void notesText_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            switch (historyEvent)
            {
                case WoHistoryEvent.Completed:
                    if(noteText.Text != "")
                        AppGlobal.NoteDraft.AddNoteDraft($"{WorkOrderID}Completed", noteText.Text);
                    else
                        AppGlobal.NoteDraft.RemoveNoteDraft($"{WorkOrderID}Completed");
                    break;
                case WoHistoryEvent.TimeTaken:
                    if (noteText.Text != "")
                        AppGlobal.NoteDraft.AddNoteDraft($"{WorkOrderID}TimeTaken", noteText.Text);
                    else
                        AppGlobal.NoteDraft.RemoveNoteDraft($"{WorkOrderID}TimeTaken");
                    break;
            }
        }
	}
}
