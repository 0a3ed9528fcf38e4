/*
 * A TextView that works as a date picker: a tap opens the platform DatePickerDialog set to
 * DateSelection, and the dialog's date-set callback stores the chosen date and raises
 * DateSelectionChanged with a DatePickerEvent that carries it. The main constructors cast the
 * context to Activity, so the view must be created with an Activity context. The selection starts
 * at the moment of construction.
 */
using System;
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
    public class DatePickerEvent : EventArgs
    {
        public DateTime SelectedDateTime
        {
            get;
            set;
        }
    }

    [Register("mellatra.android.activities.controller.DatePickerButton")]
    public class DatePickerButton : TextView
    {
        Activity activity;
        /// <summary>
        /// Holds the time of day as well, but only year, month and day are passed to the dialog.
        /// </summary>
        DateTime dateSelection = DateTime.Now;
        public DatePickerDialog datePickerDialog;

        public DatePickerButton(Context context) : this(context, null, 0)
        {
        }

        public DatePickerButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public DatePickerButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // Throws InvalidCastException when the context is not an Activity, for example an
            // application context.
            this.activity = (Activity)context;
            this.Click += OnClick;
        }

        protected DatePickerButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Removes the handler added in the three-argument constructor.
                this.Click -= OnClick;
            }

            base.Dispose(disposing);
        }

        public event EventHandler DateSelectionChanged;

        public DateTime DateSelection
        {
            get { return this.dateSelection; }
            set { this.dateSelection = value; }
        }

        private void OnClick(object sender, System.EventArgs eventArgs)
        {
            DateTime currently = DateSelection;

            // DatePickerDialog counts months from zero, so a selection in March (Month 3) opens
            // the dialog on index 2.
            datePickerDialog = new DatePickerDialog(this.activity, OnDateSet, currently.Year, currently.Month -1, currently.Day);

            datePickerDialog.Show();
        }

        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs args)
        {
            // args.Date is already a DateTime with a normal month. The handler below receives it
            // as a DatePickerEvent, which subscribers must cast from EventArgs.
            DateSelection = args.Date;
            datePickerDialog.Dismiss();
            // The handler is copied to a local before the null check, so a subscriber leaving
            // between the check and the call cannot cause a null invocation.
            EventHandler handler = DateSelectionChanged;
            if (handler != null)
            {
                handler(this, new DatePickerEvent() { SelectedDateTime = args.Date });
            }
        }
    }
}
