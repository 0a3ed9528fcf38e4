/*
 * Provides an hour-and-minute picker dialog with two scrolling lists and a result object holding
 * the chosen values. The constructors set the hour and minute list settings and defaults. OnCreate
 * binds the lists to adapters and scrolls them to the defaults. Scroll events snap each list to a
 * whole row and record the selected position, and Save reads those positions and hands the result
 * to the callback set with SetOnSave.
 */
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.App;
using System;
using Android.Views;
using Android.Graphics;
using Mellatra.Core;

namespace Mellatra.Android
{
	public class TimePickerResult
	{
		private Context context;
		public int hour = 0;
		public int mins = 0;

		public TimePickerResult(Context _context)
		{
			context = _context;
		}

		public override string ToString()
		{
			// For example, hour 2 and mins 15 give "2", the localized hour label, a space, "15"
			// and the minute label.
			return hour.ToString() + Core.AppGlobal.Resources.GetString("hr") + " " + mins.ToString() + Core.AppGlobal.Resources.GetString("min");
		}

		public int ToMinute()
		{
			// For example, 2 hours 15 minutes gives 2 * 60 + 15 = 135.
			return (hour * 60) + mins;
		}
	}

	public class TimePickerDialog : Dialog
	{
		public TimePickerResult result { get; private set; }
		private readonly Context context;

		private ListView hourList;
		private ListView minList;
		private TextView cancelBtn;
		private TextView saveBtn;
		private TimePickerAttr hattr;
		private TimePickerAttr mattr;
		private Action<TimePickerResult> _onSave;

		/// <summary>
		/// Chains through the bool constructor to the attribute constructor, so a default picker
		/// has minute max 59 and no step change.
		/// </summary>
		public TimePickerDialog(Context context) : this(context, false) { }

		public TimePickerDialog(Context context, TimePickerAttr hourAttr, TimePickerAttr minAttr) : base(context)
		{
			this.context = context;
			this.result = new TimePickerResult(this.context);
			hattr = hourAttr != null ? hourAttr : new TimePickerAttr();
			mattr = minAttr != null ? minAttr : new TimePickerAttr();
			mattr.max = 59;
		}

		public TimePickerDialog(Context context, bool isTimePickerForPM = false) : this(context, null, null)
		{
			if (isTimePickerForPM)
			{
				mattr.step = 15;
			}
		}

		public TimePickerDialog(Context context, int mins, bool isTimePickerForPM = false) : this(context)
		{
			if (isTimePickerForPM)
			{
				mattr.step = 15;
			}
			// Splits a total of minutes, for example 135 becomes hour 2 and minute 15.
			hattr.defaultValue = (int)Math.Floor(mins / 60d);
			mattr.defaultValue = mins % 60;
		}

		public TimePickerDialog(Context context, int defaultHour = 0, int defaultMin = 0, bool isTimePickerForPM = false) : this(context, isTimePickerForPM)
		{
			if (isTimePickerForPM)
			{
				mattr.step = 15;
			}
			hattr.defaultValue = defaultHour;
			mattr.defaultValue = defaultMin;
		}

		/// <summary>
		/// Call only after OnCreate has run, because SetTo uses the lists created there.
		/// </summary>
		public void ResetResult () {
			result.hour = 0;
			result.mins = 0;
			hattr.defaultValue = 0;
			mattr.defaultValue = 0;
			SetTo (hourList, 0);
			SetTo (minList, 0);
		}
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.RequestWindowFeature(1);
			SetContentView(Resource.Layout.time_picker_dialog);
			Window.SetLayout(ViewGroup.LayoutParams.WrapContent, GlobalHelper.DipToPixel((Activity)context,270));


			saveBtn = FindViewById<TextView>(Resource.Id.saveBtn);
			cancelBtn = FindViewById<TextView>(Resource.Id.cancelBtn);
			hourList = FindViewById<ListView>(Resource.Id.hourList);
			minList = FindViewById<ListView>(Resource.Id.minList);

			saveBtn.Text = Core.AppGlobal.Resources.GetString("button_save");
			cancelBtn.Text = Core.AppGlobal.Resources.GetString("button_cancel");
			FindViewById<TextView>(Resource.Id.textView1).Text = Core.AppGlobal.Resources.GetString("hr");
			FindViewById<TextView>(Resource.Id.textView2).Text = Core.AppGlobal.Resources.GetString("min");


			hourList.Adapter = new TimePickerAdapter((Activity)context, hattr);
			minList.Adapter = new TimePickerAdapter((Activity)context, mattr);

			// set default value
			result = new TimePickerResult(context);
			result.hour = hattr.defaultValue;
			result.mins = mattr.defaultValue;
			SetTo(hourList, hattr.defaultValue);
			SetTo(minList, mattr.defaultValue);

			hourList.ScrollStateChanged += OnListViewScroll;
			minList.ScrollStateChanged += OnListViewScroll;
			cancelBtn.Click += OnCancelClick;
			saveBtn.Click += OnSaveClick;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				hourList.ScrollStateChanged -= OnListViewScroll;
				minList.ScrollStateChanged -= OnListViewScroll;
				cancelBtn.Click -= OnCancelClick;
				saveBtn.Click -= OnSaveClick;
			}
			base.Dispose(disposing);
		}

		public void SetOnSave(Action<TimePickerResult> onSave)
		{
			this._onSave = onSave;
		}

		private void SetTo(ListView l, int v)
		{
			// The selection is set two rows above the value, so the chosen value sits as the third
			// visible row; OnListViewScroll adds the same 2 back.
			int p = (l.Adapter as TimePickerAdapter).GetPosition(v);
			if (p == -1)
				return;
			l.SetSelection(p - 2);
			(l.Adapter as TimePickerAdapter).SelectedPos = p;
		}

		private void OnListViewScroll(object sender, AbsListView.ScrollStateChangedEventArgs e)
		{
			if (e.ScrollState != ScrollState.Idle)
				return;
			var l = sender as ListView;
			var f = l.FirstVisiblePosition;
			var c = l.GetChildAt(0);
			// Snaps to the nearest row: with the first visible row 10 scrolled 30 px up and 50 px
			// tall, 30 >= 25, so the list settles on 11 and SelectedPos becomes 13.
			if (c.Top * -1 >= c.Height / 2)
				f++;
			l.SetSelection(f);
			(l.Adapter as TimePickerAdapter).SelectedPos = f + 2;
			c.Dispose();
		}

		private void OnSaveClick(object sender, EventArgs e)
		{
			// Without a callback, Save does nothing and the dialog stays open.
			if (_onSave == null)
				return;
			var a = (hourList.Adapter as TimePickerAdapter);
			// The adapter's item ID at the selected position is taken as the hour or minute value.
			result.hour = (int)a.GetItemId(a.SelectedPos);
			a = (minList.Adapter as TimePickerAdapter);
			result.mins = (int)a.GetItemId(a.SelectedPos);

			_onSave(result);
			this.Dismiss();
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			this.Cancel();
		}
	}
}
