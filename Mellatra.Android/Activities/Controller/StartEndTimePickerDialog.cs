/*
 * A non-cancelable DialogFragment with two time pickers for the start and end of a daily time
 * range, set to 09:00 and 17:00 unless SetControlValues is called before the view is created. OK
 * builds a StartEndTimePickerResult. The OK callback is called and the dialog dismissed only when
 * the end is strictly later than the start; otherwise an error alert appears and the dialog stays
 * open. Cancel calls its optional callback and always dismisses.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Core;

namespace Mellatra.Android.Activities.Controller
{
    public class StartEndTimePickerDialog : DialogFragment
    {
        private Action<StartEndTimePickerResult> _onOK;
        private Action _onCancel;
        /// <summary>
        /// Set on every OK press made with an OK callback, including ranges that are then rejected.
        /// </summary>
        public StartEndTimePickerResult result { get; private set; }
        public string Title { get; set; }

        int startHours = 09;
        int startMinutes = 0;
        int endHours = 17;
        int endMinutes = 0;
        private TimePicker startTimePicker;
        private TimePicker endTimePicker;

        public StartEndTimePickerDialog()
        {
            // The back key and taps outside do not close the dialog, so only the two buttons can.
            Cancelable = false;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Only an exactly empty title is replaced by the default. A null title stays null.
            if (Title == string.Empty)
                Title = AppGlobal.Resources.GetString("geo_times_dialog_title");

            Dialog.SetTitle(this.Title);

            View view = inflater.Inflate(Resource.Layout.StartEndTimePicker, container);

            /* LOCALIZE THE CONTROLS */
            Button cancelButton = view.FindViewById<Button>(Resource.Id.ButtonCancel);
            Button okButton = view.FindViewById<Button>(Resource.Id.ButtonOK);
            okButton.Text = AppGlobal.Resources.GetString("OK");
            cancelButton.Text = AppGlobal.Resources.GetString("CANCEL");

            TextView startLabel = view.FindViewById<TextView>(Resource.Id.StartLabel);
            TextView endLabel = view.FindViewById<TextView>(Resource.Id.EndLabel);
            startLabel.Text = AppGlobal.Resources.GetString("geo_start_label");
            endLabel.Text = AppGlobal.Resources.GetString("geo_end_label");

            startTimePicker = view.FindViewById<TimePicker>(Resource.Id.StartTimePicker);
            endTimePicker = view.FindViewById<TimePicker>(Resource.Id.EndTimePicker);

            /* SET TIME PICKER VALUES */
            startTimePicker.Hour = startHours;
            // The fields hold either the 09:00–17:00 defaults or the values from SetControlValues.
            startTimePicker.Minute = startMinutes;

            endTimePicker.Hour = endHours;
            endTimePicker.Minute = endMinutes;

            cancelButton.Click += CancelButton_Click;
            okButton.Click += OKButton_Click;

            return view;
        }

        public void SetOnOK(Action<StartEndTimePickerResult> onOK)
        {
            _onOK = onOK;
        }

        public void SetOnCancel(Action onCancel)
        {
            _onCancel = onCancel;
        }

        /// <summary>
        /// Unlike OK, Cancel closes the dialog even when no callback is set.
        /// </summary>
        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            this._onCancel?.Invoke();
            this.Dismiss();
        }

        private void OKButton_Click(object sender, System.EventArgs e)
        {
            // With no OK callback set, the tap does nothing and the dialog stays open.
            if (this._onOK == null) return;

            // Clearing focus commits any value still being typed into a picker's text field, so
            // the reads below see it.
            this.startTimePicker.ClearFocus();
            this.endTimePicker.ClearFocus();

            this.result = new StartEndTimePickerResult()
            {
                From = new TimeSpan(this.startTimePicker.Hour, this.startTimePicker.Minute, 0),
                To = new TimeSpan(this.endTimePicker.Hour, this.endTimePicker.Minute, 0)
            };

            // On a rejected range the dialog stays open for correction, and result still holds
            // that range.
            if (!this.IsValidTime()) return;

            this._onOK(result);
            this.Dismiss();
        }

        /// <summary>
        /// Only the hour and minute parts are kept, so a TimeSpan of 1.02:30:15 sets the picker to
        /// 02:30.
        /// </summary>
        public void SetControlValues(TimeSpan from, TimeSpan to)
        {
            this.startHours = from.Hours;
            this.startMinutes = from.Minutes;
            this.endHours = to.Hours;
            this.endMinutes = to.Minutes;
        }

        private bool IsValidTime()
        {
            // The comparison is strict and does not wrap past midnight, so 09:00–09:00 and
            // 22:00–06:00 are both rejected.
            if (result.To > result.From) return true;
            AlertDialog.Builder alert = new AlertDialog.Builder(this.Context);
            alert.SetTitle(AppGlobal.Resources.GetString("Error"));
            if(this.result.To <= this.result.From)
                alert.SetMessage(AppGlobal.Resources.GetString("geo_work_hours_start_time_error"));

            // The button only closes the alert, which leaves the picker dialog open.
            alert.SetPositiveButton("OK", (senderAlert, args) =>
            {
                // Do nothing
            });

            alert.Show();

            return false;
        }
    }

    /// <summary>
    /// Times of day from the pickers, each with seconds set to zero.
    /// </summary>
    public class StartEndTimePickerResult
    {
        public TimeSpan From;
        public TimeSpan To;
    }
}
