/*
 * A TextView that shows a duration picker dialog when tapped. The dialog is created once in the
 * main constructor and reused for every tap. Its save callback turns the result into minutes with
 * ToMinute, stores them in TimePickerSelection and raises TimePickerSelectionChanged with a
 * TimePickerSelectedEvent. Setting the selection to zero from code also resets the dialog's stored
 * result.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

using Mellatra.Core;

namespace Mellatra.Android.Activities.Controller
{
    public class TimePickerSelectedEvent : EventArgs
    {


        public int durationInMin
        {
            get;
            set;
        }
    }

    [Register("mellatra.android.activities.controller.TimePickerButton")]
    public class TimePickerButton : TextView
    {
        TimePickerDialog timeTakenDialog;
        global::Android.App.Activity activity;
        private int timePickerSelection;

        public TimePickerButton(Context context) : this(context, null, 0)
        {
        }

        public TimePickerButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public TimePickerButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // Throws InvalidCastException when the context is not an Activity.
            this.activity = (global::Android.App.Activity)context;
            this.Click += OnClick;

            // Registers onSave as the dialog's save callback. The same instance is shown on every
            // tap.
            timeTakenDialog = new TimePickerDialog(this.activity, false);
            timeTakenDialog.SetOnSave(onSave);
        }

        protected override void Dispose(Boolean disposing)
        {
            // The handler is removed whatever the value of disposing, unlike the other picker
            // buttons.
            this.Click -= OnClick;

            base.Dispose(disposing);
        }

        protected TimePickerButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler TimePickerSelectionChanged;

        public int TimePickerSelection
        {
            get { return this.timePickerSelection; }
            set
            {
                this.timePickerSelection = value;
                // Resets the dialog only when the new value is 0 and its result still holds a
                // positive duration. For example, setting 0 while the result is 90 minutes calls
                // ResetResult.
                if (this.timePickerSelection == 0 && timeTakenDialog.result.ToMinute() > 0)
                    this.timeTakenDialog.ResetResult();
            }
        }

        private void onSave(TimePickerResult result)
        {
            // Saved values are normally positive, so the reset branch in the setter does not run
            // here, and the event fires after the value is stored.
            TimePickerSelection = result.ToMinute();
            if (TimePickerSelectionChanged != null)
            {
                TimePickerSelectionChanged(this, new TimePickerSelectedEvent() { durationInMin = TimePickerSelection });
            }

        }


        private void OnClick(object sender, EventArgs eventArgs)
        {
            timeTakenDialog.Show();
        }

    }
}
