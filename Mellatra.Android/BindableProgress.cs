/*
 * Wraps a ProgressDialog in a view that stays hidden in the layout, so setting Visible or
 * Visibility opens or dismisses the dialog rather than showing the view. Text, IsDeterministic and
 * whether Cancel has handlers are read only when the dialog is built, so set them before showing.
 * PercentCompleted reads and writes the open dialog's progress out of 100.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Mellatra.Core;

namespace Mellatra.Android
{
	public class BindableProgress : View
	{
		private readonly Context context;
		private ProgressDialog dialog;
		private bool visible;
        public BindableProgress(Context context) : base(context) { this.context = context; Init(); }
        public BindableProgress(Context context, IAttributeSet attrs) : base(context, attrs) { this.context = context; Init(); }
        public BindableProgress(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { this.context = context; Init(); }

		void Init()
		{
			Text = Core.AppGlobal.Resources.GetString("Loading");
			// Uses the base setter so the view itself stays Gone; the overridden Visibility only
			// drives the dialog.
			base.Visibility = ViewStates.Gone;
		}

		void ShowDialog()
		{
			dialog = new ProgressDialog(context)
			{
				Indeterminate = !IsDeterministic,
				Max = 100
			};
			dialog.SetMessage(Text);
			// Back-cancel is allowed only when Cancel has listeners; cancelling clears the flag so
			// a later Visible = true builds a fresh dialog.
			dialog.SetCancelable(Cancel != null);
			dialog.CancelEvent += (s, e) => { visible = false; OnCancel(); };
			dialog.Show();
		}

        public event EventHandler Cancel;

		protected virtual void OnCancel()
		{
			if (Cancel != null) { Cancel(this, EventArgs.Empty); }
		}

        public string Text { get; set; }

        public bool IsDeterministic { get; set; }

        public override ViewStates Visibility { get { return Visible ? ViewStates.Visible : ViewStates.Gone; } set { Visible = value == ViewStates.Visible; } }
        public int PercentCompleted { get { return dialog == null ? 0 : dialog.Progress; } set { if (dialog != null) dialog.Progress = value; } }

        public bool Visible {
			get { return visible; }
			set {
				if (value == visible) { return; }
				visible = value;
				if (value) { ShowDialog(); } 
                else if (dialog != null) { dialog.Dismiss(); }
			}
		}
	}
}
