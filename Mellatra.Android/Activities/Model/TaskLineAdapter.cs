/*
 * Loads a work order's task lines into a list and writes every change back through
 * Data.PmTasks.UpdateTaskLines. Each row has a check box, a spinner with a button, and an edit
 * text. GenerateList fetches the lines asynchronously, puts the instruction text in front as an
 * extra row when there is one, then raises TaskLineChanged and refreshes the list. GetView sets
 * each row view's Id to its position in jobs, and every handler reads that Id from the sender's
 * parent to find the line it changes. Typing is not saved on each keystroke: OnTextChanged only
 * marks the row in taskLineChangedSet, and the text is saved when the field loses focus, when Done
 * or Next is pressed, or when the row view is recycled.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mellatra.Android.Activities.PM;
using Java.Util;

namespace Mellatra.Android.Activities.Model
{
    /// <summary>
    /// Event data that carries the adapter's whole jobs array after a load or a saved change, not
    /// only the line that changed.
    /// </summary>
    public class TaskLineChangedEvent : EventArgs
    {
        public PmTaskLine[] taskLines {get;set;}
    }

    public class TaskLineAdapter : GeneralAdapter<PmTaskLine>
    {
        /// <summary>
        /// Raised with a null sender once the data is loaded, and with the row view as sender after
        /// each successful save.
        /// </summary>
        public event EventHandler<TaskLineChangedEvent> TaskLineChanged;
        private WorkOrderPm pm;
        /// <summary>
        /// Row positions whose edit text was typed into but not yet saved, keyed by the row view's
        /// Id, which GetView sets to the position.
        /// </summary>
        private HashSet<int> taskLineChangedSet = new HashSet<int>();
        /// <summary>
        /// When this is not blank, GenerateList adds it as an extra first row, and GetView passes
        /// false as the fourth argument of SetContextData.
        /// </summary>
        private string taskInstructions = "";
       
        public TaskLineAdapter(Context act, int workID, string instructions,WorkOrderPm pm,int LayoutID=0, int[] laID=null) 
            : base(act, workID, Resource.Layout.PmTaskLineTextView, null, true)
        {
            // The instruction text and the work order are kept so that GetView can pass them to
            // every row's view holder.
            taskInstructions = instructions;
            this.pm = pm;
        }

        // This function connects the expandable textview to the database.
        protected override Task<IEnumerable<PmTaskLine>> GetDataTask()
        {
            return Data.PmTasks.GetTaskLines(wID);
        }

        protected override void GenerateList()
        {
            // Cleared first so that GetView returns empty placeholders while the load runs,
            // instead of indexing jobs.
            isDataReady = false;
            UiHelper.DataBindAsync((Activity)context, GetDataTask(), x =>
            {
                if (!string.IsNullOrWhiteSpace(taskInstructions))
                {
                    var newList = x.ToList();
                    // ADD THE WORK ORDER DETAIL REMARK TO THE FIRST LIST ITEM
                    newList.Insert(0, new PmTaskLine { ID = 0, Detail = taskInstructions, Type = "T" });
                    // Example: with three task lines loaded and instructions set, jobs holds four
                    // items, the instruction row has ID 0 and type T, and the first real line
                    // moves to position 1.
                    jobs = newList.ToArray();
                }
                else jobs = x.ToArray();

                isDataReady = true;
                // The null sender tells listeners that this is a fresh load and not a change made
                // from a row.
                FireTaskLineChangedEvent(null);
                NotifyDataSetChanged();
            });
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (!isDataReady)
            {
                // The placeholder has no holder tag, so once data is ready a recycled placeholder
                // goes through the inflate branch below.
                return new LinearLayout(context);
            }

            TaskLineViewHolder h;
            View v = convertView;

            // Recycle previous dynamically created views
            if (null != convertView && convertView.Tag != null)
            { 
                h = (TaskLineViewHolder) convertView.Tag;

                // A recycled view still carries the Id of the row it last showed, so that row's
                // unsaved text is saved before the holder is bound to another position.
                if (taskLineChangedSet.Contains(convertView.Id))
                {
                    SaveEditTextInfo(h.TaskLineEditText);
                }
                
                if (h.TaskLineEditText.HasFocus)
                {
                    // Remove focus from the EditText to remove the keyboard
                    RemoveEditTextFocus(h.TaskLineEditText);
                }
            }

            #region Inflate a new layout
            else
            {
                // The layout is taken from the base's layoutID array by item view type.
                v = ((Activity)context).LayoutInflater.Inflate(layoutID[GetItemViewType(position)], parent, false);
                h = new TaskLineViewHolder((Activity)context, v);
                v.Clickable = true;
                v.Focusable = false;
                v.FocusableInTouchMode = false;
                v.Tag = h;

                // Setup Listeners
                h.TaskLineCheckBox.CheckedChange += OnCheckedChange;
                // Handlers are attached only when a view is inflated and stay on it when the view
                // is recycled. None of them captures a position; each reads the current one from
                // the parent view's Id.
                h.TaskLineEditText.FocusChange += OnFocusChange;
                h.TaskLineEditText.TextChanged += OnTextChanged;
                h.TaskLineEditText.EditorAction += OnEditorAction;
                h.TaskLineSpinner.ItemSelected += OnItemSelected;
                h.TaskLineCheckButton.Click += OnCheckButtonClick;
            }
            #endregion

            v.Id = position; // For when a view change occurs.
            var needToRetrieveSavedData = !taskLineChangedSet.Contains(position);
            // Binds the holder to jobs[position]; the fourth argument is true only when there is
            // no instruction row.
            h.SetContextData((Activity) context, jobs[position], position, string.IsNullOrWhiteSpace(taskInstructions), pm);
            if (needToRetrieveSavedData) taskLineChangedSet.Remove(position);

            return v;
        }

        private void OnCheckButtonClick(object sender, EventArgs e)
        {
            var checkButton = (ImageButton) sender;
            var parent = (ViewGroup) checkButton.Parent;
            Spinner spinner = null;
            // Opens the spinner of the same row: the first Spinner among the button's siblings is
            // found and clicked.
            for (int i = 0; i < parent.ChildCount; i++)
            {
                spinner = parent.GetChildAt(i) as Spinner;
                if (null != spinner)
                {
                    break;
                }
            }
            spinner.PerformClick();
        }

        void OnEditorAction(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
        {
            // Only Done and Next are handled here; any other editor action is left to default
            // handling.
            if (editorActionEventArgs.ActionId == global::Android.Views.InputMethods.ImeAction.Done || editorActionEventArgs.ActionId == global::Android.Views.InputMethods.ImeAction.Next)
            {
                EditText sendView = (EditText) sender;
                if (taskLineChangedSet.Contains(((View) sendView.Parent).Id))
                {
                    SaveEditTextInfo(sendView);
                }
                
                // Marking the action handled stops the default move to the next field, and focus
                // goes to the background image instead.
                editorActionEventArgs.Handled = true;
                
                // SaveEditTextInfo has already removed the row from taskLineChangedSet, so the
                // focus loss caused here does not save the same text a second time.
                RemoveEditTextFocus(sendView);
            }
        }

        private void RemoveEditTextFocus(EditText editText)
        {
            GlobalHelper.HideKeyboard((Activity)editText.Context);
            // Moves focus to WOReportBackgroundImageView in the same view hierarchy, so the edit
            // text loses focus after the keyboard is hidden.
            editText.RootView.FindViewById<View>(Resource.Id.WOReportBackgroundImageView).RequestFocus();
        }

        void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            var sendView = (Spinner)sender;
            var viewTaskLine = (ViewGroup)sendView.Parent;
            // The row position comes from the row view's Id, which GetView sets.
            var position = viewTaskLine.Id;
            // Button of spinner					
            ImageButton viewButton = null;
            for (int i = 0; i < viewTaskLine.ChildCount; i++)
            {
                viewButton = (ImageButton)(viewTaskLine.GetChildAt(i) as ImageButton);
                if (null != viewButton) break;
            }

            // Changing background color
            var loc = Java.Util.Locale.Default.ToString().Substring(0,2);
            // Items 0 and 1 both show the blue icon, on light grey and on green. Any other item
            // shows the top icon on blue, with its own drawable when the first two letters of the
            // default locale are fr or pt.
            if (sendView.SelectedItemId == 0)
            {
                viewButton.SetImageResource(Resource.Drawable.blueIconTask);
                viewButton.SetBackgroundColor(Color.Rgb(241, 241, 241));
            }
            else if (sendView.SelectedItemId == 1)
            {
                viewButton.SetImageResource(Resource.Drawable.blueIconTask);
                viewButton.SetBackgroundColor(Color.Rgb(174, 205, 54));
            }
            else
            {
                if (loc == "fr" || loc == "pt")
                {
                    viewButton.SetImageResource(Resource.Drawable.topIconTaskfr);
                }

                else
                {
                    viewButton.SetImageResource(Resource.Drawable.topIconTask);
                }
                viewButton.SetBackgroundColor(Color.Rgb(15, 123, 193));
            }

            // Saving value
            if (jobs[position].CheckingValue != sendView.SelectedItemId)
            {
                // A save is made only when the selection differs from the stored CheckingValue, so
                // choosing the stored value again makes no call.
                jobs[position].CheckingValue = (int) sendView.SelectedItemId;
                
                // The whole jobs array is sent on every change. On success, listeners are told
                // with the row view as sender; otherwise a general error is shown.
                UiHelper.DataBindAsync((Activity)context, Data.PmTasks.UpdateTaskLines(jobs), x =>
                {
                    if(x.IsValid)
                    {
                        FireTaskLineChangedEvent(viewTaskLine);
                    }
                        
                    else GlobalHelper.NotifyGeneralError((Activity)context, x);
                });
            }
        }

        void OnFocusChange(object sender, View.FocusChangeEventArgs focusChangeEventArgs)
        {
            // Update the task line value as the user move to the next task line or select other display
            var sendView = (EditText) sender;
            // Saves only when the field loses focus and its row has unsaved typing.
            if (!focusChangeEventArgs.HasFocus && taskLineChangedSet.Contains(((View) sendView.Parent).Id))
            {
                SaveEditTextInfo(sendView);
            }
        }

        void OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // Update the task line value in case the task page switch to other display
            var sendView = (EditText)sender;
            // Only marks the row; SaveEditTextInfo reads the text itself later.
            taskLineChangedSet.Add(((View) sendView.Parent).Id);
        }

        void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            var sendView = (CheckBox) sender;
            var viewTaskLine = (View) sendView.Parent;
            var position = viewTaskLine.Id;
            // CheckingValue is 1 for checked and 0 for unchecked. Nothing is saved or recoloured
            // when the box is set to the state already stored.
            if (jobs[position].CheckingValue != Convert.ToInt32(checkedChangeEventArgs.IsChecked))
            {
                jobs[position].CheckingValue = Convert.ToInt32(checkedChangeEventArgs.IsChecked);

                // Changing background color
                if (checkedChangeEventArgs.IsChecked)
                {
                    sendView.SetBackgroundColor(Color.Rgb(174, 205, 54));
                    
                }
                else
                {
                    sendView.SetBackgroundColor(Color.Rgb(241, 241, 241));
                   
                }

                UiHelper.DataBindAsync((Activity)context, Data.PmTasks.UpdateTaskLines(jobs), x =>
                {
                    if (x.IsValid)
                    {
                        FireTaskLineChangedEvent(viewTaskLine);
                    }

                    else GlobalHelper.NotifyGeneralError((Activity)context, x);
                });
            }
        }

        void FireTaskLineChangedEvent(object sender)
        {
            // Listeners always get a reference to the adapter's current jobs array.
            TaskLineChanged?.Invoke(sender, new TaskLineChangedEvent { taskLines = this.jobs });
        }

        private void SaveEditTextInfo(EditText editText)
        {
            var parent = (View) editText.Parent;
            var position = parent.Id;
            // Removed before saving, so later focus or editor events for the same row do not save
            // it again.
            taskLineChangedSet.Remove(position);
            // The holder returns reading values keyed by index in jobs. Each value is written to
            // that line's ReadingValue before the whole array is sent.
            var editTextValues =((TaskLineViewHolder) parent.Tag).RetrieveEditTextString();

            foreach (var taskLine in editTextValues)
            {
                jobs[taskLine.Key].ReadingValue = taskLine.Value;
            }

            UiHelper.DataBindAsync((Activity)context, Data.PmTasks.UpdateTaskLines(jobs), x =>
            {
                if(x.IsValid)
                {
                    FireTaskLineChangedEvent(parent);
                }
                    
                else GlobalHelper.NotifyGeneralError((Activity)context, x);
            });
        }

    }
}
