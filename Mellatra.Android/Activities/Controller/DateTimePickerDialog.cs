/*
 * A non-cancelable DialogFragment that shows a date picker and a time picker with localized OK and
 * Cancel buttons. Callers set Title, the callbacks and, if they want, SetControlValues before the
 * dialog is shown, because OnCreateView copies the stored values into the pickers. OK reads the
 * pickers back into a DateTimePickerResult, passes it to the OK callback and dismisses. Cancel
 * runs the cancel callback and dismisses.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Newtonsoft.Json;

namespace Mellatra.Android.Activities.Controller
{
    public class DateTimePickerDialog : DialogFragment
    {
        private Action<DateTimePickerResult> _onOK;
        private Action _onCancel;
        /// <summary>
        /// Stays null until OK is pressed with an OK callback set.
        /// </summary>
        public DateTimePickerResult result { get; private set; }
        public bool IsDisplayed { get; set; } = false;
        public string Title { get; set; }

        /// <summary>
        /// Each default reads DateTime.Now on its own, so the five fields hold the time the dialog
        /// was constructed.
        /// </summary>
        int hour = DateTime.Now.Hour;
        int minutes = DateTime.Now.Minute;
        int year = DateTime.Now.Year;
        int month = DateTime.Now.Month;
        int day = DateTime.Now.Day;
        private DatePicker datePicker;
        private TimePicker timePicker;

        public DateTimePickerDialog()
        {
            // The back key and taps outside do not close the dialog, so only the two buttons can.
            Cancelable = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Dialog.SetTitle(this.Title);

            View view = inflater.Inflate(Resource.Layout.DateTimePicker, container);

            /* LOCALIZE THE CONTROLS */
            Button cancelButton = view.FindViewById<Button>(Resource.Id.ButtonCancel);
            Button okButton = view.FindViewById<Button>(Resource.Id.ButtonOK);
            okButton.Text = AppGlobal.Resources.GetString("OK");
            cancelButton.Text = AppGlobal.Resources.GetString("CANCEL");
            datePicker = view.FindViewById<DatePicker>(Resource.Id.datePicker1);
            timePicker = view.FindViewById<TimePicker>(Resource.Id.TimePicker);

            // The stored month counts from 1 and the picker counts from 0, so month 12 is passed
            // as 11.
            datePicker.UpdateDate(year, month - 1, day);
            timePicker.Hour = hour;
            timePicker.Minute = minutes;

            cancelButton.Click += CancelButton_Click;
            okButton.Click += OKButton_Click;
            return view;
        }

        public void SetOnOK(Action<DateTimePickerResult> onOK)
        {
            _onOK = onOK;
        }

        public void SetOnCancel(Action onCancel)
        {
            _onCancel = onCancel;
        }

        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            // With no cancel callback set, the tap does nothing and the dialog stays open.
            if (this._onCancel == null) return;

            this._onCancel();
            this.Dismiss();
        }

        private void OKButton_Click(object sender, System.EventArgs e)
        {
            // With no OK callback set, the tap does nothing and the dialog stays open.
            if (this._onOK == null) return;

            // Clearing focus commits any value still being typed into a picker's text field, so
            // the reads below see it.
            this.datePicker.ClearFocus();
            this.timePicker.ClearFocus();
           
            this.result = new DateTimePickerResult();
            this.result.Hour = this.timePicker.Hour;
            this.result.Minutes = this.timePicker.Minute;
            this.result.Day = datePicker.DayOfMonth;
            // Converts back to a month that counts from 1, so picker index 0 becomes January (1).
            this.result.Month = datePicker.Month + 1;
            this.result.Year = datePicker.Year;

            this._onOK(result);
            this.Dismiss();
        }

        /// <summary>
        /// Month counts from 1. The values reach the pickers only if this is called before
        /// OnCreateView runs.
        /// </summary>
        public void SetControlValues(int year, int month, int day, int hour, int minutes)
        {
            this.hour = hour;
            this.minutes = minutes;
            this.year = year;
            this.month = month;
            this.day = day;
        }
    }

    /// <summary>
    /// Plain result holder, with Month from 1 to 12 and Hour from 0 to 23 as read from the pickers.
    /// </summary>
    public class DateTimePickerResult
    {
        public int Hour;
        public int Minutes;
        public int Year;
        public int Month;
        public int Day;
    }
}
