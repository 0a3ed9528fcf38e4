/*
 * The action comes from EXTRA_ACTION_TYPE. LoadActionView, an override of PMDetail, inflates the
 * form, shows the assignee row or the notify box for that action, pre-fills the notes and wires
 * the buttons. Submit branches on the same action: Assign dispatches to the chosen employee,
 * Completed first checks that no values are missing, and every other action saves a history event
 * with notes. OnActionSaved then chooses where to go. The action and assignee fields carry state
 * between LoadActionView, the assignee picker callback, submit and OnActionSaved.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using static Mellatra.Core.Data;

namespace Mellatra.Android.Activities.PM
{
    /// <summary>
    /// The form of a PM action picked from the PM menu: accept or reject a work order of my pool, add a note,
    /// assign and dispatch it to an employee, or complete it. The action is the menu item id
    /// (a WoHistoryEvent value) given in EXTRA_ACTION_TYPE.
    /// </summary>
    [Activity(Label = "PMActions", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.StateHidden)]
    public class PMActions : PMDetail
    {
        public const string EXTRA_ACTION_TYPE = "PmActionType";

        private WoHistoryEvent action;
        /// <summary>
        /// ID 0 with an empty name is kept unless the work order already has an assignee or one is
        /// picked, so Assign can submit EmployeeID 0.
        /// </summary>
        private GenericListView assignee = new GenericListView { ID = 0, Name = string.Empty };
        private AssigneeView assigneeView;

        private LinearLayout assigneeLayout;
        private TextView assigneeText;
        private EditText notesText;
        private CheckBox notifyCheckBox;
        private TextView submitBtn;
        private TextView cancelBtn;

        protected override void OnCreate(Bundle bundle)
        {
            // A missing extra gives 0. Both values are set before base.OnCreate, so they are in
            // place for whatever the base runs during creation.
            action = (WoHistoryEvent)Intent.GetIntExtra(EXTRA_ACTION_TYPE, 0);
            GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Action);
            base.OnCreate(bundle);
        }

        protected override void OnResume()
        {
            ScreenName = "PM Action";
            base.OnResume();

            // the action form: back returns to the PM details
            type = MenuType.Complete;
            // The menu entry matching the action is marked, with a textId of -1 when the menu has
            // none.
            SetDefaultMenuItem(ActionMenuItem().textId);
        }

        protected override void OnDestroy()
        {
            // LoadActionView sets submitBtn together with cancelBtn and assigneeLayout. A null
            // submitBtn means the handlers were never attached, so nothing is detached.
            if (submitBtn != null)
            {
                submitBtn.Click -= OnSubmitClick;
                cancelBtn.Click -= OnCancelClick;
                assigneeLayout.Click -= OnAssigneeClick;
            }

            base.OnDestroy();
        }

        protected override void LoadActionView()
        {
            var menuItem = ActionMenuItem();
            SetupViews(menuItem.textId, MenuType.Complete, menuItem.text.ToUpper(), PMDetailType.Action);

            var actionView = LayoutInflater.Inflate(Resource.Layout.PmActionView, null, false);
            pm_views.AddView(actionView);

            actionView.FindViewById<TextView>(Resource.Id.action_label).Text = menuItem.text;
            actionView.FindViewById<TextView>(Resource.Id.assignee_label).Text = AppGlobal.Resources.GetString("caption_employee");
            actionView.FindViewById<TextView>(Resource.Id.notes_title).Text = AppGlobal.Resources.GetString("caption_note");

            assigneeLayout = actionView.FindViewById<LinearLayout>(Resource.Id.action_assignee_container);
            assigneeText = actionView.FindViewById<TextView>(Resource.Id.action_assigneee_name_tv);
            notesText = actionView.FindViewById<EditText>(Resource.Id.note_edittext);
            notifyCheckBox = actionView.FindViewById<CheckBox>(Resource.Id.notify_chkbox);
            notifyCheckBox.Text = AppGlobal.Resources.GetString("Notify_Supervisor");
            submitBtn = actionView.FindViewById<TextView>(Resource.Id.actionSubmitBtn);
            submitBtn.Text = AppGlobal.Resources.GetString("button_submit");
            cancelBtn = actionView.FindViewById<TextView>(Resource.Id.actionCancelBtn);
            cancelBtn.Text = AppGlobal.Resources.GetString("button_cancel");

            assigneeLayout.Visibility = (action == WoHistoryEvent.Assign).ToVisibility(true);
            notifyCheckBox.Visibility = (action == WoHistoryEvent.Completed).ToVisibility(true);

            if (action == WoHistoryEvent.Assign)
            {
                // This pre-fills the current assignee. The name is trimmed, so a first name with
                // an empty last name has no trailing space.
                if (pm.EmployeeAssignedID > 0)
                {
                    assignee.ID = pm.EmployeeAssignedID;
                    assignee.Name = string.Format("{0} {1}", pm.EmployeeAssignedFirstName, pm.EmployeeAssignedLastName).Trim();
                }

                assigneeText.Text = assignee.Name;
                notesText.Text = pm.Instructions;
                // assigneeView is created only here and stays null for every other action, so
                // OnAssigneeClick must be reached only for Assign. Picking an employee replaces
                // assignee, which submit then sends.
                assigneeView = new AssigneeView(this, pm.PropertyID, x =>
                {
                    assignee = x;
                    assigneeText.Text = x.Name;
                }, Module.PM);
            }
            else if (action == WoHistoryEvent.Completed)
            {
                notesText.Text = pm.Notes;
                notifyCheckBox.Checked = pm.NotifySupervisor;
            }

            submitBtn.Click += OnSubmitClick;
            cancelBtn.Click += OnCancelClick;
            assigneeLayout.Click += OnAssigneeClick;
        }

        private MenuItem ActionMenuItem()
        {
            // An action absent from the menu gets a placeholder with textId -1 and empty text, so
            // the title and the label are empty instead of throwing.
            return menuContent.FirstOrDefault(x => x.id == (int)action) ?? new MenuItem { id = (int)action, textId = -1, text = string.Empty };
        }

        private void OnAssigneeClick(object sender, EventArgs e)
        {
            assigneeView.Show();
            assigneeView.ShowPoolTab = true;
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            GlobalHelper.HideKeyboard(this);
            ExitToDetail();
        }

        private void OnSubmitClick(object sender, EventArgs e)
        {
            GlobalHelper.HideKeyboard(this);
            // The notes are trimmed, and null counts as empty, so whitespace alone fails the
            // required-notes check below.
            var notes = notesText.Text == null ? string.Empty : notesText.Text.Trim();

            switch (action)
            {
                case WoHistoryEvent.Assign:
                    // Assign sends the notes as dispatch instructions and does not require them.
                    UiHelper.DataBindAsync(this,
                        PmWorkOrders.AssignDispatch(new DispatchArgs
                        {
                            WorkOrderID = WorkOrderID,
                            EmployeeID = assignee.ID,
                            Instructions = notes
                        }),
                        OnActionSaved);
                    break;

                case WoHistoryEvent.Completed:
                    // Completion takes two calls. Any missing value stops it with an error, and
                    // only a count of 0 sends Complete with the notify choice.
                    UiHelper.DataBindAsync(this, PmWorkOrders.GetMissingValuesCount(WorkOrderID), missing =>
                    {
                        if (missing > 0)
                        {
                            UiHelper.NotifyError(this, AppGlobal.Resources.GetString("IncompleteTasksErrorMessage"));
                            return;
                        }

                        UiHelper.DataBindAsync(this, PmWorkOrders.Complete(WorkOrderID, notifyCheckBox.Checked, notes), OnActionSaved);
                    });
                    break;

                default:
                    // Rejected and Notes need non-empty notes. Any other action that reaches this
                    // branch may be saved with empty notes.
                    if ((action == WoHistoryEvent.Rejected || action == WoHistoryEvent.Notes) && notes.Length == 0)
                    {
                        UiHelper.NotifyError(this, AppGlobal.Resources.GetString("Notes_empty_Validation"));
                        return;
                    }

                    // The event is recorded as done by the signed-in employee.
                    UiHelper.DataBindAsync(this,
                        PmWorkOrders.SaveAction(new WoPmActionArgs
                        {
                            WorkOrderId = WorkOrderID,
                            EmployeeId = AppGlobal.User.EmployeeID,
                            Event = action,
                            Notes = notes
                        }),
                        OnActionSaved);
                    break;
            }
        }

        private void OnActionSaved(Core.SaveResult result)
        {
            // A failed save reports the error and leaves the form open with its input kept.
            if (!result.IsValid)
            {
                GlobalHelper.NotifyGeneralError(this, result);
                return;
            }

            switch (action)
            {
                case WoHistoryEvent.Completed:
                    // the sync push sends the completed PM with its tasks, items and gauges, then drops it locally
                    ForceSyncPush();
                    DecideExitToWhichList();
                    break;

                case WoHistoryEvent.Rejected:
                    DecideExitToWhichList();
                    break;

                case WoHistoryEvent.Assign:
                    // Assigning the order to oneself returns to its detail. Assigning it to
                    // someone else leaves for a list.
                    if (assignee.ID == AppGlobal.User.EmployeeID) ExitToDetail();
                    else DecideExitToWhichList();
                    break;

                case WoHistoryEvent.Notes:
                    // The detail type is switched to History before the history screen opens.
                    // ClearTop reuses an existing PMHistory in the task and closes the screens
                    // above it.
                    GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.History);
                    var intent = new Intent(this, typeof(PMHistory));
                    intent.PutExtra("woId", WorkOrderID);
                    intent.SetFlags(ActivityFlags.ClearTop);
                    StartActivity(intent);
                    break;

                default:
                    // Any action without its own case, such as an accept, returns to the detail.
                    ExitToDetail();
                    break;
            }
        }
    }
}
