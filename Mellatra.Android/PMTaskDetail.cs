/*
 * Shows one preventive-maintenance task of a work order and lets the user record time spent on it.
 * OnCreate reads TaskID from the intent, GetData loads the work order into pm, and then
 * GetTaskData loads the work order's tasks. UpdateCell renders the task whose ID matches and
 * attaches a TaskLineList whose change events keep pmTask.TaskLines current. The time button swaps
 * the task lines for a time-taken form, and loadTaskDetail marks that the form is showing so back
 * rebuilds the task view instead of leaving. Submitting saves a WoHistory entry and, on success,
 * adds the minutes to the task and leaves the screen.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Mellatra.Android.Activities.PM;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using Android.Views;
using Android.Runtime;
using Android.Widget;
using Android.Content;
using System.Linq;
using Mellatra.Core.ViewModels;
using System.Threading.Tasks;
using static Mellatra.Core.Data;
using Android.Graphics;
using static Mellatra.Core.Extensions;
using Activity = Android.App.Activity;
using Mellatra.Android.Activities.Model;
using Android.Text;
using Android.Text.Style;
using System.Collections.Generic;
using Java.Util;
namespace Mellatra.Android
{
	[Activity(Label = "PMTaskDetail", ScreenOrientation = ScreenOrientation.Portrait,LaunchMode = LaunchMode.SingleTask,WindowSoftInputMode = SoftInput.AdjustPan)]
	public class PMTaskDetail : PMMenu
	{
		private LinearLayout taskContents;
		private LinearLayout hview;
		private LinearLayout timeTakenButtonLayout;
		private RelativeLayout viewContent;
		private Button enterTimeButton;
		private ImageView timeImage;
		private LinearLayout cell;
		private int taskID;
		/// <summary>
		/// Minutes for the pending save. It is seeded from the task's TimeTaken when the form opens
		/// and overwritten by each picker result.
		/// </summary>
		private int time;
		/// <summary>
		/// True while the time-taken form replaces the task lines. OnBackPressed uses it to choose
		/// between restoring the task view and leaving the screen.
		/// </summary>
		private bool loadTaskDetail;
		private EditText timeText;
		private EditText nameText;
		/// <summary>
		/// Task on screen, set by UpdateCell. The form handlers dereference it, so they rely on the
		/// load having finished.
		/// </summary>
		private PmTask pmTask;
		private GenericListView empData;
		private TimePickerDialog timeTakenInput;
		/// <summary>
		/// Work order from GetData. It stays null until that load completes.
		/// </summary>
		private WorkOrderPm pm;
		private TextView cancelBtn;
		private TextView submitBtn;
		private EditText notesText;
		protected override void OnCreate(Bundle bundle)
		{
			type = MenuType.TaskLines;
			contentLayout = Resource.Layout.ActivityPMTask;
			base.OnCreate(bundle);
			this.loadTaskDetail = false;
			// Defaults to -1 when the extra is missing; then no task matches in GetTaskData and
			// nothing is rendered.
			this.taskID = Intent.GetIntExtra("TaskID", -1);
			SetHeaderTitle(AppGlobal.Resources.GetString("Tasks").ToUpper());
			SetHeaderBackgroundColor(Resource.Color.divider, null);
			SetDefaultMenuItem(6);
			timeImage = FindViewById<ImageView>(Resource.Id.timeImage);
			timeTakenButtonLayout = FindViewById<LinearLayout>(Resource.Id.timeTakenButtonLayout);
			viewContent = FindViewById<RelativeLayout>(Resource.Id.viewContentLayout);
			taskContents = FindViewById<LinearLayout>(Resource.Id.task_content);
			enterTimeButton = FindViewById<Button>(Resource.Id.EnterTimeButton);
			enterTimeButton.Text = AppGlobal.Resources.GetString("Enter_Time_Button");
			enterTimeButton.Click += OnTimeClick;
			cell = FindViewById<LinearLayout>(Resource.Id.cell);
			TextView t = FindViewById<TextView>(Resource.Id.TaskDescription);
			t.Visibility = ViewStates.Visible;
			FindViewById(Resource.Id.Loading).Visibility = ViewStates.Invisible;
			// Starts the two-step load: the work order first, then its tasks.
			this.GetData();
		}
		protected override void OnResume()
		{
			// Keeps any name set earlier, such as the time-taken name, and applies the default
			// only when none is set.
			this.ScreenName = (this.ScreenName == null ? "PM Task Lines" : this.ScreenName);
			base.OnResume();
			SetHeaderBackgroundColor(Resource.Color.divider, null);
		}
		/// <summary>
		/// Shows spent time as hours and minutes using integer division and remainder. For example,
		/// 135 minutes gives 2 hr 15 min.
		/// </summary>
		protected void UpdateCell(PmTask data)
		{
			this.pmTask = data;
			LinearLayout linearLayout = FindViewById(Resource.Id.cell).FindViewById<LinearLayout>(Resource.Id.cell);
			linearLayout.FindViewById<TextView>(Resource.Id.TaskDescription).Text = data.Description;
			timeTakenButtonLayout.Visibility = ViewStates.Visible;
			TaskLineList taskList = new TaskLineList(this);
			taskList.GenerateList(data.ID, data.Instructions, pm);
			((TaskLineAdapter)taskList.Adapter).TaskLineChanged += OnTaskLineChanged;
			viewContent.AddView(taskList);
			int num = data.TimeTaken;
			FindViewById<TextView>(Resource.Id.TaskTimeResult).Text =
				AppGlobal.Resources.GetString("Task_Time_Spent") + " " +
				(num / 60).ToString() + AppGlobal.Resources.GetString("hr") + " " +
				(num % 60).ToString() +	AppGlobal.Resources.GetString("min");
		}
		void OnTaskLineChanged(object sender, TaskLineChangedEvent taskLineChangedEvent)
		{
			this.pmTask.TaskLines = taskLineChangedEvent.taskLines;
		}
		/// <summary>
		/// Counts incomplete lines into IncompleteLineCount before asking the task whether it is
		/// complete. A line counts as incomplete when it is type R with a ReadingValue of "" (a
		/// null reading does not count), or type N or C with a null or zero CheckingValue. All
		/// other lines count as complete. A null task or line list reports false.
		/// </summary>
		private bool CheckTaskLinesCompleted(PmTask task)
		{
			if (task == null || task.TaskLines == null)
			{
				Log.Debug("AA Mobile: Null detected when checking for complete");
				return false;
			}
			task.IncompleteLineCount =(int) task.TaskLines.Count<PmTaskLine>(delegate(PmTaskLine x)
			{
				if (x.Type == "R" && x.ReadingValue == "")
				{
					return true;
				}
				bool result;
				if (x.Type != "N" && x.Type != "C")
				{
					result = false;
				}
				else
				{
					int? flag;
					if ((flag = x.CheckingValue) == null)
					{
						result = true;
						return result;
					}
					result = (flag == 0);
				}
				return result;
			});
			return task.IsCompleted();
		}
		protected override void OnPause()
		{
			base.OnPause();
			if (base.CurrentFocus != null)
			{
				base.CurrentFocus.ClearFocus();
			}
		}

		/// <summary>
		/// Disposes the held view wrappers, resetting the time picker before disposing it, and then
		/// calls base.OnDestroy.
		/// </summary>
		protected void OnDestory()
		{
			if (this.taskContents != null)
			{
				this.taskContents.Dispose();
			}
			if (this.hview != null)
			{
				this.hview.Dispose();
			}
			if (this.timeImage != null)
			{
				this.timeImage.Dispose();
			}
			if (this.cell != null)
			{
				this.cell.Dispose();
			}
			if (this.timeText != null)
			{
				this.timeText.Dispose();
			}
			if (this.nameText != null)
			{
				this.nameText.Dispose();
			}
			if (this.timeTakenInput != null)
			{
				this.timeTakenInput.ResetResult();
				this.timeTakenInput.Dispose();
			}
			if (this.timeTakenButtonLayout != null)
			{
				this.timeTakenButtonLayout.Dispose();
			}
			base.OnDestroy();
		}
		/// <summary>
		/// Fetches every task of the work order and renders each one whose ID equals taskID.
		/// </summary>
		protected void GetTaskData()
		{
			Mellatra.Android.UiHelper.DataBindAsync<IEnumerable<PmTask>>(this, PmTasks.GetByWorkOrder(this.WorkOrderID, false), delegate(IEnumerable<PmTask> x)
			{
				foreach (PmTask task in x)
				{
					if (task.ID == this.taskID)
					{
						this.UpdateCell(task);
					}
				}
			}, true, null);
		}
		protected void GetData()
		{
			
			// The task load is nested inside this callback, so pm is set before UpdateCell hands
			// it to the task line list.
			Mellatra.Android.UiHelper.DataBindAsync<WorkOrderPm>(this, PmWorkOrders.GetByID(this.WorkOrderID), delegate(WorkOrderPm x)
			{
				this.pm = x;
				GetTaskData();
				}, true, null);
		}
		protected void OnTimeClick(object sender, EventArgs eventArgs)
		{
			// Ignores clicks until the work order has loaded, and while it is assigned to a pool.
			if (pm == null || pm.IsAssignedToPool)
				return;
			ScreenName = "PM Time Taken";
			SetHeaderTitle(AppGlobal.Resources.GetString("TimeTaken").ToUpper());
			GlobalHelper.HideKeyboard(this);
			// Removes the task line list and any earlier form so only the new form shows.
			RemoveTabView();
			View view = LayoutInflater.Inflate(Resource.Layout.pm_timetaken_input, hview, false);
			loadTaskDetail = true;
			view.FindViewById<TextView>(Resource.Id.HeadlineText).Text = AppGlobal.Resources.GetString("TimeTaken");
			view.FindViewById<TextView>(Resource.Id.EntryLabel).Text = AppGlobal.Resources.GetString("caption_employee");
			view.FindViewById<TextView>(Resource.Id.RemarkLabel).Text = AppGlobal.Resources.GetString("Notes");
			int val = pmTask.TimeTaken;
			view.FindViewById<TextView>(Resource.Id.InfoLabel).Text =
				AppGlobal.Resources.GetString("Task_Time_Spent") + " " +
				(val / 60).ToString() + AppGlobal.Resources.GetString("hr") + " " +
				(val % 60).ToString() + AppGlobal.Resources.GetString("min");
			timeText = view.FindViewById<EditText>(Resource.Id.EnteredText);
			this.time = pmTask.TimeTaken;
			// The field starts empty, so submitting without picking a time fails validation even
			// though time already holds the task total.
			timeText.Text = string.Empty;
			timeText.Click += OnTimeTextClick;

			nameText = view.FindViewById<EditText>(Resource.Id.AssigneeText);
			// With no employee yet, the task defaults to the signed-in user. This writes to pmTask
			// itself, not only to the form.
			if (pmTask.EmployeeName == null)
			{
				pmTask.EmployeeID = AppGlobal.User.EmployeeID;
				pmTask.EmployeeName = AppGlobal.User.RealName;
			}
			nameText.Text = pmTask.EmployeeName;
			nameText.Click += OnAssigneeClick;
			submitBtn = view.FindViewById<TextView>(Resource.Id.SubmitButton);
			submitBtn.Text = AppGlobal.Resources.GetString("button_submit");
			submitBtn.Click += OnTimeSave;

			cancelBtn = view.FindViewById<TextView>(Resource.Id.CancelButton);
			cancelBtn.Text = AppGlobal.Resources.GetString("button_cancel");
			cancelBtn.Click += HandleCancel;

			notesText = view.FindViewById<EditText>(Resource.Id.RemarkText);
			notesText.SetOnTouchListener(this);
			// Restores notes saved as a draft under the task ID plus "TimeTaken" when the form was
			// last left by back.
			notesText.Text = AppGlobal.NoteDraft.GetNoteDraft(pmTask.ID.ToString() + "TimeTaken");
			
			taskContents.AddView(view);
			view.Dispose();
		}

		/// <summary>
		/// The picker is created once and reused, and its save callback is re-registered on every
		/// click. The callback stores the picked value in minutes and does nothing once the field
		/// is gone.
		/// </summary>
		protected void OnTimeTextClick(object sender, EventArgs e)
		{
			if (timeTakenInput == null)
			{
				timeTakenInput = new TimePickerDialog(this, 0, false);
			}

			timeTakenInput.SetOnSave(delegate(TimePickerResult x)
			{
				if (timeText == null)
				{
					return;
				}
				timeText.Text = x.ToString();
				time = x.ToMinute();
			});
			timeTakenInput.Show();
		}


		private void OnAssigneeClick(object IntentSender, EventArgs e)
		{
			AssigneeView av = new AssigneeView(this, PropertyID, OnAssigneeSelected, Core.Module.PreventiveMaintenance, AppGlobal.Resources.GetString("completed_by").ToUpper());
			av.Show();
			// Set after Show because ShowPoolTab looks up views that exist only once the dialog
			// has built its layout.
			av.ShowPoolTab = false;
		}

		/// <summary>
		/// Updates the task's employee only while the form's name field exists.
		/// </summary>
		private void OnAssigneeSelected(GenericListView x)
		{
			empData = x;
			if (nameText != null)
			{
				nameText.Text = empData.Name;
				pmTask.EmployeeName = empData.Name;
				pmTask.EmployeeID = empData.ID;
			}
		}


		protected void OnTimeSave(object sender, EventArgs e)
		{
			string text = string.Empty;
			GlobalHelper.HideKeyboard(this);
			// Both checks run so that one alert can list every missing field.
			if (nameText.Text == string.Empty)
			{
				text = text + AppGlobal.Resources.GetString("Name_field_is_required") + System.Environment.NewLine;
			}
			if (timeText.Text == string.Empty)
			{
				text += AppGlobal.Resources.GetString("Timetaken_min_validation");
			}
			if (text != string.Empty)
			{
				NotifyInputError(text);
			}
			else
			{
				System.Console.WriteLine(pmTask.TimeTaken);
				// Records the entered minutes and notes as an AddNotes history entry tied to this
				// task and its employee.
				WoHistory history = new WoHistory()
				{
					WorkOrderID = this.WorkOrderID,
					WoTaskId = new int?(this.pmTask.ID),
					EmployeeID = this.pmTask.EmployeeID,
					TimeTaken = time,
					Event = WoHistoryEvent.AddNotes,
					Notes = notesText.Text
				};
				UiHelper.DataBindAsync<Core.SaveResult>(this, WoHistories.Save(history), delegate(Core.SaveResult x)
				{
					if (x.IsValid)
					{
						// Only after the server accepts the entry are the minutes added to the
						// running total, and the task is stored. For example, 90 existing minutes
						// plus 30 entered gives 120.
						pmTask.TimeTaken += time;
						PmTasks.UpdateTask(pmTask);
						// A work order with a single task goes to its detail screen; otherwise the
						// activity finishes.
						if (pm.TaskCount == 1)
						{
							ExitToDetail();
						}
						else
						{
							Finish();
						}
					}
					else
					{
						string msg = string.Empty;
						// Joins every server error message, one per line, into a single alert.
						x.Errors.Each(delegate(KeyValuePair<string, string> y)
						{
							msg = msg + y.Value + System.Environment.NewLine;
						});
						NotifyInputError(msg);
					}
				}, true, null);
			}
			// Runs without waiting for the save result, on the validation-error path as well as
			// the save path.
			AppGlobal.NoteDraft.RemoveNoteDraft(pmTask.ID.ToString() + "TimeTaken");
		}

		/// <summary>
		/// Removes the third child of viewContent when there is one and hides the time button row,
		/// then empties taskContents.
		/// </summary>
		protected void RemoveTabView()
		{
			if (viewContent.ChildCount > 2)
			{
				viewContent.RemoveViewAt(2);
				timeTakenButtonLayout.Visibility = ViewStates.Gone;
			}
			if (taskContents.ChildCount == 0)
				return;
			else
				taskContents.RemoveViews(0, taskContents.ChildCount);
		}

		/// <summary>
		/// Shows a non-cancelable alert whose OK button only closes it.
		/// </summary>
		private void NotifyInputError(string msg)
		{
			global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(this);
			builder.SetCancelable(false);
			builder.SetPositiveButton
			(
				AppGlobal.Resources.GetString("OK"),
					(EventHandler<DialogClickEventArgs>)delegate (object s, DialogClickEventArgs e1)
					{
					}
			);
			builder.SetMessage(msg);
			builder.Show();
		}

		/// <summary>
		/// Goes through OnBackPressed, which stores non-empty notes as a draft; the draft is then
		/// removed right away.
		/// </summary>
		protected void HandleCancel(object sender, EventArgs ev)
		{
			this.OnBackPressed();
			AppGlobal.NoteDraft.RemoveNoteDraft(pmTask.ID.ToString() + "TimeTaken");
		}

		/// <summary>
		/// With the form open, back saves non-empty notes as a draft, rebuilds the task line list
		/// from pmTask and restores the header instead of leaving. Otherwise it leaves the same way
		/// a successful save does.
		/// </summary>
		public override void OnBackPressed()
		{
			GlobalHelper.HideKeyboard(this);
			if (loadTaskDetail)
			{
				if (!string.IsNullOrEmpty(notesText.Text))
				{
					AppGlobal.NoteDraft.AddNoteDraft(pmTask.ID.ToString() + "TimeTaken", notesText.Text);
				}
				taskContents.RemoveViews(0, taskContents.ChildCount);
				timeTakenButtonLayout.Visibility = ViewStates.Visible;
				TaskLineList taskList = new TaskLineList(this);
				taskList.GenerateList(pmTask.ID, pmTask.Instructions, this.pm);
				((TaskLineAdapter)taskList.Adapter).TaskLineChanged += OnTaskLineChanged;
				viewContent.AddView(taskList);
				loadTaskDetail = false;
				SetHeaderTitle(AppGlobal.Resources.GetString("Tasks").ToUpper());
			}
			else
			{
				if (pm != null && pm.TaskCount == 1)
				{
					ExitToDetail();
				}
				else
				{
					Finish();
				}
			}
		}
	}
}
