// Stand-in for Mono.Android (Xamarin.Android): Android.Widget.DatePicker, TimePicker and Toast.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	/// <summary>Holds a date; Month is 0-based as on Android.</summary>
	public class DatePicker : FrameLayout
	{
		public DatePicker(Context context) : base(context)
		{
			var today = DateTime.Today;
			UpdateDate(today.Year, today.Month - 1, today.Day);
		}

		public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var today = DateTime.Today;
			UpdateDate(today.Year, today.Month - 1, today.Day);
		}

		public int Year { get; private set; }

		public int Month { get; private set; }

		public int DayOfMonth { get; private set; }

		/// <summary>The date shown, as a .NET date.</summary>
		public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);

		public void UpdateDate(int year, int month, int dayOfMonth)
		{
			var date = new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1);
			Year = date.Year;
			Month = date.Month - 1;
			DayOfMonth = date.Day;
		}

		public override string ToString() => base.ToString() + " " + DateTime.ToString("yyyy-MM-dd");
	}

	/// <summary>Holds a time of day (24-hour Hour, Minute).</summary>
	public class TimePicker : FrameLayout
	{
		private int hour;
		private int minute;

		public TimePicker(Context context) : base(context)
		{
			var now = DateTime.Now;
			hour = now.Hour;
			minute = now.Minute;
		}

		public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var now = DateTime.Now;
			hour = now.Hour;
			minute = now.Minute;
		}

		public int Hour
		{
			get => hour;
			set => SetTime(value, minute);
		}

		public int Minute
		{
			get => minute;
			set => SetTime(hour, value);
		}

		/// <summary>
		/// The call is ignored here and the picker's display does not change, unlike Android, which
		/// switches between 12-hour and 24-hour display.
		/// </summary>
		public void SetIs24HourView(bool is24HourView) { }

		private void SetTime(int h, int m)
		{
			if (h < 0 || h > 23 || m < 0 || m > 59)
				throw new ArgumentOutOfRangeException(nameof(h), $"{h}:{m} is not a time of day");
			hour = h;
			minute = m;
		}

		public override string ToString() => base.ToString() + $" {hour:00}:{minute:00}";
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	/// <summary>Showing a toast records its text with the host.</summary>
	public class Toast : Java.Lang.Object
	{
		private Toast(Context context, string text, ToastLength duration)
		{
			Text = text;
			Duration = duration;
		}

		public string Text { get; }

		public ToastLength Duration { get; set; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

		/// <summary>
		/// Nothing appears on screen here, because the text is passed to StandInHost.RecordToast,
		/// unlike Android, which queues the toast for display for its Duration.
		/// </summary>
		public void Show() => StandInHost.RecordToast(Text);

	}
}
