// Stand-in for Mono.Android (Xamarin.Android): Android.App dialogs (Dialog, AlertDialog and its Builder, ProgressDialog, date and time dialogs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Content
{
	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3,
	}
}

namespace Android.App
{
	/// <summary>A dialog window. While shown it is listed by the host (<see cref="StandInHost.Dialogs"/>).</summary>
	public class Dialog : Java.Lang.Object, IDialogInterface, IFocusOwner
	{
		private FrameLayout decor;
		private Window window;
		private bool created;
		private IDialogInterfaceOnCancelListener cancelListener;
		private IDialogInterfaceOnDismissListener dismissListener;

		public Dialog(Context context)
		{
			Context = context;
		}

		public Dialog(Context context, int themeResId)
		{
			Context = context;
			ThemeResId = themeResId;
		}

		public Context Context { get; }

		public int ThemeResId { get; }

		/// <summary>The activity the dialog belongs to (dismissed with it).</summary>
		public Activity OwnerActivity => Context as Activity;

		public string Title { get; private set; }

		public bool IsShowing { get; private set; }

		/// <summary>Whether Back (and a tap outside) cancels the dialog.</summary>
		public bool Cancelable { get; private set; } = true;

		internal FrameLayout Decor
		{
			get
			{
				if (decor == null)
					decor = new FrameLayout(Context) { WindowOwner = this };
				return decor;
			}
		}

		/// <summary>The dialog's content (custom views), as the screen shows it.</summary>
		public View ContentRoot => Decor;

		public Window Window => window ?? (window = new Window(() => Decor));

		View IFocusOwner.FocusedView { get; set; }

		public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

		public virtual void SetTitle(string title) => Title = title;

		public virtual void SetCancelable(bool flag) => Cancelable = flag;

		/// <summary>
		/// In this stub the call always returns true and ignores the feature id. On Android it
		/// enables a window feature, reports whether that feature is supported, and must come
		/// before any content is set.
		/// </summary>
		public bool RequestWindowFeature(int featureId) => true;

		public void SetContentView(int layoutResID)
		{
			Decor.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Decor, true);
		}

		public void SetContentView(View view)
		{
			Decor.RemoveAllViews();
			if (view.Parent is ViewGroup p)
				p.RemoveView(view);
			Decor.AddView(view);
		}

		public View FindViewById(int id) => Decor.FindViewById(id);

		public T FindViewById<T>(int id) where T : View => Decor.FindViewById<T>(id);

		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;

		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;

		public event EventHandler CancelEvent;

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual void OnWindowFocusChanged(bool hasFocus)
		{
		}

		public virtual void OnBackPressed()
		{
			if (Cancelable)
				Cancel();
		}

		/// <summary>
		/// In this stub OnCreate runs once and the dialog is then marked as shown. No OnStart
		/// follows, and no window token is needed, so any context works. On Android, showing a
		/// dialog whose context is not an activity fails.
		/// </summary>
		public virtual void Show()
		{
			if (IsShowing)
				return;
			if (!created)
			{
				created = true;
				OnCreate(null);
			}
			IsShowing = true;
			StandInHost.DialogShown(this);
			Decor.DispatchAttachedToWindow();
			OnWindowFocusChanged(true);
		}

		/// <summary>
		/// In this stub the dismiss listener runs inside Dismiss itself. Android posts it as a
		/// message to the dialog's handler, so there it runs later.
		/// </summary>
		public virtual void Dismiss()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			Decor.DispatchDetachedFromWindow();
			StandInHost.DialogDismissed(this);
			dismissListener?.OnDismiss(this);
		}

		/// <summary>
		/// In this stub the cancel listener and CancelEvent run at once, before the dismiss.
		/// Android posts the cancel message to the dialog's handler instead.
		/// </summary>
		public virtual void Cancel()
		{
			cancelListener?.OnCancel(this);
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}

		public override string ToString() => GetType().Name + (Title != null ? " \"" + Title + "\"" : string.Empty);
	}

	/// <summary>A dialog with title, message, up to three buttons, a list of items or a custom view.</summary>
	public class AlertDialog : Dialog
	{
		private readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
		private string[] items;
		private EventHandler<DialogClickEventArgs> itemHandler;
		private bool singleChoice;

		protected internal AlertDialog(Context context) : base(context)
		{
		}

		protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
		{
		}

		public string Message { get; private set; }

		/// <summary>The custom view set with SetView, or null.</summary>
		public View CustomView { get; private set; }

		/// <summary>The list items, or null.</summary>
		public IReadOnlyList<string> Items => items;

		/// <summary>The checked item of a single-choice list (-1 for none).</summary>
		public int CheckedItem { get; private set; } = -1;

		public virtual void SetMessage(string message) => Message = message;

		/// <summary>
		/// In this stub the icon is ignored. On Android this sets the icon shown beside the title.
		/// </summary>
		public void SetIcon(int resId) { }

		public void SetView(View view)
		{
			CustomView = view;
			SetContentView(view);
		}

		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);

		public void SetButton(DialogButtonType whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[whichButton] = (text, handler);

		/// <summary>The text of a button, or null when the dialog has no such button.</summary>
		public string ButtonText(DialogButtonType which) => buttons.TryGetValue(which, out var b) ? b.Text : null;

		public IReadOnlyList<DialogButtonType> ButtonTypes => buttons.Keys.OrderBy(k => -(int)k).ToList();

		internal void SetItems(string[] list, EventHandler<DialogClickEventArgs> handler, bool single, int checkedItem)
		{
			items = list;
			itemHandler = handler;
			singleChoice = single;
			CheckedItem = checkedItem;
		}

		/// <summary>A press on a button: its handler runs, then the dialog closes.</summary>
		public bool PressButton(DialogButtonType which)
		{
			if (!buttons.TryGetValue(which, out var b))
				return false;
			b.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
			Dismiss();
			return true;
		}

		/// <summary>A tap on a list item: the items handler runs; a plain list then closes.</summary>
		public bool ChooseItem(int index)
		{
			if (items == null || index < 0 || index >= items.Length)
				return false;
			if (singleChoice)
				CheckedItem = index;
			itemHandler?.Invoke(this, new DialogClickEventArgs(index));
			if (!singleChoice)
				Dismiss();
			return true;
		}

		public class Builder : Java.Lang.Object
		{
			private readonly Context context;
			private string title;
			private string message;
			private int icon;
			private bool cancelable = true;
			private string[] items;
			private EventHandler<DialogClickEventArgs> itemHandler;
			private bool singleChoice;
			private int checkedItem = -1;
			private IDialogInterfaceOnCancelListener cancelListener;
			private readonly Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)> buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

			public Builder(Context context)
			{
				this.context = context;
			}

			public Builder SetTitle(string title) { this.title = title; return this; }
			public Builder SetMessage(string message) { this.message = message; return this; }
			public Builder SetIcon(int iconId) { icon = iconId; return this; }
			public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { cancelListener = listener; return this; }

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[DialogButtonType.Positive] = (text, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[DialogButtonType.Negative] = (text, handler); return this; }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons[DialogButtonType.Neutral] = (text, handler); return this; }
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(context.Resources.GetString(textId), handler);

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				this.items = items;
				itemHandler = handler;
				singleChoice = false;
				return this;
			}

			public AlertDialog Create()
			{
				var dialog = new AlertDialog(context);
				if (title != null) dialog.SetTitle(title);
				if (message != null) dialog.SetMessage(message);
				if (icon != 0) dialog.SetIcon(icon);
				foreach (var b in buttons)
					dialog.SetButton(b.Key, b.Value.Item1, b.Value.Item2);
				if (items != null)
					dialog.SetItems(items, itemHandler, singleChoice, checkedItem);
				dialog.SetCancelable(cancelable);
				if (cancelListener != null) dialog.SetOnCancelListener(cancelListener);
				return dialog;
			}

			public AlertDialog Show()
			{
				var dialog = Create();
				dialog.Show();
				return dialog;
			}
		}
	}

	/// <summary>A dialog showing a message with a spinner or a progress bar.</summary>
	public class ProgressDialog : AlertDialog
	{
		private int progress;

		public ProgressDialog(Context context) : base(context)
		{
		}

		public ProgressDialog(Context context, int theme) : base(context, theme)
		{
		}

		public bool Indeterminate { get; set; } = true;

		public int Max { get; set; } = 100;

		public int Progress
		{
			get => progress;
			set => progress = Math.Max(0, Math.Min(Max, value));
		}

		public ProgressDialogStyle Style { get; private set; }

		public void SetProgressStyle(ProgressDialogStyle style) => Style = style;

		/// <summary>
		/// In this stub the drawable is ignored. On Android it replaces the drawable of the
		/// indeterminate progress indicator.
		/// </summary>
		public void SetIndeterminateDrawable(Drawable d) { }

		public override string ToString() => base.ToString() + (Indeterminate ? " (busy)" : $" {progress}/{Max}");
	}

	/// <summary>A dialog with a date picker; OK reports the date picked.</summary>
	public class DatePickerDialog : AlertDialog
	{
		private readonly EventHandler<DateSetEventArgs> callBack;

		public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
		{
			this.callBack = callBack;
			DatePicker = new DatePicker(context);
			DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
			SetView(DatePicker);
			// The button labels are fixed English text in this stub. Android takes them from its
			// localized framework strings.
			SetButton(DialogButtonType.Positive, "OK", (s, e) => this.callBack?.Invoke(this, new DateSetEventArgs(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
			SetButton(DialogButtonType.Negative, "Cancel", null);
		}

		public DatePicker DatePicker { get; }

		public void UpdateDate(DateTime date) => DatePicker.UpdateDate(date.Year, date.Month - 1, date.Day);

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth)
			{
				View = view;
				Year = year;
				MonthOfYear = monthOfYear;
				DayOfMonth = dayOfMonth;
			}

			public DatePicker View { get; }
			public int Year { get; }
			public int MonthOfYear { get; }
			public int DayOfMonth { get; }
			public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
		}
	}

	/// <summary>A dialog with a time picker; OK reports the time picked.</summary>
	public class TimePickerDialog : AlertDialog
	{
		private readonly EventHandler<TimeSetEventArgs> callBack;

		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			this.callBack = callBack;
			TimePicker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
			TimePicker.SetIs24HourView(is24HourView);
			SetView(TimePicker);
			SetButton(DialogButtonType.Positive, "OK", (s, e) => this.callBack?.Invoke(this, new TimeSetEventArgs(TimePicker, TimePicker.Hour, TimePicker.Minute)));
			SetButton(DialogButtonType.Negative, "Cancel", null);
		}

		public TimePicker TimePicker { get; }

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(TimePicker view, int hourOfDay, int minute)
			{
				View = view;
				HourOfDay = hourOfDay;
				Minute = minute;
			}

			public TimePicker View { get; }
			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}
}
