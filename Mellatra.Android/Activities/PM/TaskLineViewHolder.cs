/*
 * Holds the controls of one PM task line row and shapes them by the line's type code. The four
 * types are a check box line, a reading line with a text field, a plain text line, and a line with
 * a status button backed by a three-entry spinner. SetContextData disables inputs for
 * pool-assigned work orders, shows or hides controls per type and sets values from the task line.
 * Text typed in the reading field is cached per key in a dictionary under a lock. SetupReadingLine
 * prefers a cached entry over the stored value, and RetrieveEditTextString hands that dictionary
 * out.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Controls;
using Android.Util;
using Android.Runtime;
using Android.App;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using Java.Util;

namespace Mellatra.Android.Activities.PM
{
    public class TaskLineViewHolder : Java.Lang.Object
    {
        public TextView TaskLineId;
        public TextView TaskLineText;
        public TextView TaskLineReadingText;
        public ImageView TaskLineImage;
        public CheckBox TaskLineCheckBox;
        public Spinner TaskLineSpinner;
        public EditText TaskLineEditText;
        public ImageButton TaskLineCheckButton;

        private Dictionary<int, string> currentEditTextStrings = new Dictionary<int, string>();
        private readonly object listLock = new object();

        public TaskLineViewHolder(Activity context, View view)
        {
            TaskLineId = view.FindViewById<TextView>(Resource.Id.TaskLineId);
            TaskLineCheckBox = view.FindViewById<CheckBox>(Resource.Id.taskLineCheckbox);
            TaskLineEditText = view.FindViewById<EditText>(Resource.Id.taskLineEditText);
            TaskLineImage = view.FindViewById<ImageView>(Resource.Id.taskLineImg);
            TaskLineSpinner = view.FindViewById<Spinner>(Resource.Id.taskLineSpinner);
            TaskLineText = view.FindViewById<TextView>(Resource.Id.taskLineText);
            TaskLineReadingText = view.FindViewById<TextView>(Resource.Id.taskLineReadingText);
            TaskLineCheckButton = view.FindViewById<ImageButton>(Resource.Id.taskChecklistButton);
            this.TaskLineEditText.TextChanged += OnTextChanged;
           
            // The spinner is filled once per holder, so later binds only change its selection.
            LoadUpSpinner(context);
        }

        public void SetContextData(Activity context, PmTaskLine taskLine, int position, bool emptyInstructions, WorkOrderPm pm)
        {
            TaskLineText.Text = taskLine.Detail;
            TaskLineReadingText.Text = taskLine.Detail;
            SetControlInputMode(pm);
            // A type code outside C, R, T and N matches no case, leaving each control's visibility
            // as earlier code set it.
            switch (taskLine.Type)
            {
                case "C":
                    {
                        SetupCheckBoxLine(taskLine);
                        break;
                    }
                case "R":
                    {
                        SetupReadingLine(taskLine, position);
                        break;
                    }
                case "T":
                    {
                        SetupTextLine(position, emptyInstructions);
                        break;
                    }
                case "N":
                    {                       
                        SetupCorporateLine(taskLine);
                        break;
                    }
            }
            
            TaskLineId.Text = taskLine.ID.ToString();
        }

        private void SetControlInputMode(WorkOrderPm pm)
        {
            // Every input follows the same flag: a work order assigned to a pool leaves all of
            // them disabled, and otherwise all are enabled.
            TaskLineCheckBox.Enabled = !pm.IsAssignedToPool;
            TaskLineEditText.Enabled = !pm.IsAssignedToPool;
            TaskLineSpinner.Enabled = !pm.IsAssignedToPool;
            TaskLineCheckButton.Enabled = !pm.IsAssignedToPool;
            TaskLineReadingText.Enabled = !pm.IsAssignedToPool;
        }

        private void SetupReadingLine(PmTaskLine taskLine, int position)
        {
            TaskLineCheckBox.Visibility = ViewStates.Gone;
            TaskLineImage.Visibility = ViewStates.Gone;
            TaskLineSpinner.Visibility = ViewStates.Gone;
            TaskLineText.Visibility = ViewStates.Gone;
            TaskLineCheckButton.Visibility = ViewStates.Gone;

            TaskLineReadingText.Visibility = ViewStates.Visible;
            TaskLineEditText.Visibility = ViewStates.Visible;
            string readingString;
            bool exists;
            lock (listLock)
            {
                // The cache is read under listLock because OnTextChanged writes to it; the key
                // used here is the row position.
                exists = currentEditTextStrings.TryGetValue(position, out readingString);
            }
            if (!exists)
            {
                // With no cached entry for this position, the task line's stored value is shown
                // instead.
                readingString = taskLine.GetValue();
            }
            // Assigning Text raises TextChanged, so OnTextChanged also caches this string.
            TaskLineEditText.Text = readingString;
            if (!string.IsNullOrWhiteSpace(readingString))
            {
                // Moving the cursor to the end lets typing continue after the existing text; blank
                // strings skip this step.
                TaskLineEditText.SetSelection(readingString.Length);
            }
            
        }

        private void SetupCorporateLine(PmTaskLine taskLine)
        {
            TaskLineCheckBox.Visibility = ViewStates.Gone;
            TaskLineImage.Visibility = ViewStates.Gone;
            TaskLineEditText.Visibility = ViewStates.Gone;
            TaskLineReadingText.Visibility = ViewStates.Gone;
            TaskLineText.Visibility = ViewStates.Visible;
            // The spinner stays Invisible, keeping its space, but its selection is still set from
            // CheckingValue, whose values 0, 1 and 2 match the entry order in LoadUpSpinner.
            TaskLineSpinner.Visibility = ViewStates.Invisible;
            TaskLineSpinner.SetSelection(taskLine.CheckingValue.Value);
            TaskLineCheckButton.Visibility = ViewStates.Visible;
            // Only the first two characters of the default locale are kept, so "fr_CA" gives "fr".
            string language = Locale.Default.ToString().Substring(0, 2);
            // A value of 0 gives a light grey button, 1 a green one with any color filter cleared,
            // and any other value a blue one whose image differs for French and Portuguese.
            if (taskLine.CheckingValue == 0)
            {
                TaskLineCheckButton.SetImageResource(Resource.Mipmap.checkbox_list);
                TaskLineCheckButton.SetBackgroundColor(Color.Rgb(241, 241, 241));
            }
            else if (taskLine.CheckingValue == 1)
            {
                TaskLineCheckButton.SetImageResource(Resource.Mipmap.checkbox_list);
                TaskLineCheckButton.ClearColorFilter();                
                TaskLineCheckButton.SetBackgroundColor(Color.Rgb(174, 205, 54));
            }
            else
            {
                if (language == "fr" || language == "pt")
                    TaskLineCheckButton.SetImageResource(Resource.Mipmap.checkbox_list_a_fr);
                else
                    TaskLineCheckButton.SetImageResource(Resource.Mipmap.checkbox_list_a);
                TaskLineCheckButton.SetBackgroundColor(Color.Rgb(15, 123, 193));
            }
            

        }

        private void SetupTextLine(int position, bool emptyInstructions)
        {
            TaskLineCheckBox.Visibility = ViewStates.Gone;
            TaskLineSpinner.Visibility = ViewStates.Gone;
            TaskLineEditText.Visibility = ViewStates.Gone;
            TaskLineReadingText.Visibility = ViewStates.Gone;
            TaskLineCheckButton.Visibility = ViewStates.Gone;
            // The image shows on every text line except the one at position 0.
            TaskLineImage.Visibility = UiHelper.ToVisibility((position > 0));
            TaskLineText.Visibility = ViewStates.Visible;
        }

        private void SetupCheckBoxLine(PmTaskLine taskLine)
        {
            TaskLineImage.Visibility = ViewStates.Gone;
            TaskLineSpinner.Visibility = ViewStates.Gone;
            TaskLineEditText.Visibility = ViewStates.Gone;
            TaskLineReadingText.Visibility = ViewStates.Gone;
            TaskLineCheckButton.Visibility = ViewStates.Gone;
            TaskLineText.Visibility = ViewStates.Visible;
            TaskLineText.Text = taskLine.Detail;
            TaskLineCheckBox.Visibility = ViewStates.Visible;
            // Convert.ToBoolean treats any nonzero value as true, so a CheckingValue of 2 also
            // shows as checked.
            TaskLineCheckBox.Checked = Convert.ToBoolean(taskLine.CheckingValue.Value);
            if (TaskLineCheckBox.Checked)
            {
                TaskLineCheckBox.SetBackgroundColor(Color.Rgb(174, 205, 54));
            }
            else
            {
                TaskLineCheckBox.SetBackgroundColor(Color.Rgb(241, 241, 241));
            }
        }

        private void LoadUpSpinner(Activity context)
        {
            // Entries are inserted at 0, 1 and 2 in turn, so the spinner index equals the state:
            // not completed, completed, not applicable.
            List<string> spinnerInput = new List<string>();
            string completedText = AppGlobal.Resources.GetString("Not_Completed");
            spinnerInput.Insert(0, completedText);
            
            completedText = AppGlobal.Resources.GetString("isCompleted");
            spinnerInput.Insert(1, completedText);
            completedText = AppGlobal.Resources.GetString("tasks_not_applicable");
            spinnerInput.Insert(2, completedText);

            ArrayAdapter<String> adapter = new ArrayAdapter<String>(context, Resource.Layout.PM_List_Spinner_Layout, spinnerInput);
            adapter.SetDropDownViewResource(Resource.Layout.PM_List_Spinner_Dropdown_Layout);
            TaskLineSpinner.Adapter = adapter;
        }
        
        void OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // The key is the Id of the field's parent view at the time of the change, not a row
            // position.
            int parentId = ((View)TaskLineEditText.Parent).Id;
            lock (listLock)
            {
                // Remove followed by Add replaces any earlier text for the key, and the lock keeps
                // this pair from interleaving with a read.
                currentEditTextStrings.Remove(parentId);
                currentEditTextStrings.Add(parentId, textChangedEventArgs.Text.ToString());
            }
        }
        private void onButtonClick(object sender, EventArgs e)
        {
            TaskLineSpinner.PerformClick();
        }
        public Dictionary<int, string> RetrieveEditTextString()
        {
            // Returns the holder's own dictionary rather than a copy, so later edits appear in it.
            return this.currentEditTextStrings;
        }
    }
}
