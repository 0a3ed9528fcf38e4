/*
 * A TextView that opens the platform TimePickerDialog when tapped, starting at TimeOfDaySelection,
 * which defaults to noon. The chosen hour and minute are stored as a TimeSpan and reported through
 * TimeOfDaySelectionChanged with TimeOfDateSelectionArgs. The main constructors cast the context
 * to Activity, so the view must be created with an Activity context.
 */
using System;
using System.Globalization;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Mellatra.Android.Activities.Controller
{
    public class TimeOfDateSelectionArgs : EventArgs
    {
        public TimeSpan SelectedTimeOfDay
        {
            get;
            set;
        }
    }

    [Register("mellatra.android.activities.controller.TimeOfDayPickerButton")]
    public class TimeOfDayPickerButton : TextView
    {
        Activity activity;
        TimeSpan timeOfDaySelection = new TimeSpan(12, 0, 0);
        public global::Android.App.TimePickerDialog timePickerDialog;

        public TimeOfDayPickerButton(Context context) : this(context, null, 0)
        {
        }

        public TimeOfDayPickerButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public TimeOfDayPickerButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // Throws InvalidCastException when the context is not an Activity.
            this.activity = (Activity)context;
            this.Click += OnClick;
        }

        protected TimeOfDayPickerButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                this.Click -= OnClick;
            }

            base.Dispose(disposing);
        }

        public event EventHandler TimeOfDaySelectionChanged;

        /// <summary>
        /// Setting this from code raises no event. Only a choice made in the dialog does.
        /// </summary>
        public TimeSpan TimeOfDaySelection
        {
            get { return this.timeOfDaySelection; }
            set { this.timeOfDaySelection = value; }
        }

        private void OnClick(object sender, EventArgs eventArgs)
        {
            // get current user selection
            TimeSpan currently = TimeOfDaySelection;
            // The dialog uses 24-hour mode only when the short time pattern is exactly "HH:mm". A
            // pattern such as "H:mm" or "h:mm tt" gives 12-hour mode.
            String format = ((DateTimeFormatInfo)Thread.CurrentThread.CurrentCulture.DateTimeFormat.Clone()).ShortTimePattern;

            // show dialog
            timePickerDialog = new global::Android.App.TimePickerDialog(this.activity,
                OnTimeSet, currently.Hours, currently.Minutes,
                format == "HH:mm" ? true : false);

            timePickerDialog.Show();
        }

        private void OnTimeSet(object sender, global::Android.App.TimePickerDialog.TimeSetEventArgs args)
        {
            // The dialog gives only hour and minute, so seconds are always zero.
            TimeOfDaySelection = new TimeSpan(args.HourOfDay, args.Minute, 0);
            timePickerDialog.Dismiss();
            EventHandler handler = TimeOfDaySelectionChanged;
            if (handler != null)
            {
                handler(this, new TimeOfDateSelectionArgs() { SelectedTimeOfDay = TimeOfDaySelection });
            }
        }
    }
}
