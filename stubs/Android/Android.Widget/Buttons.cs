// Stand-in for Mono.Android (Xamarin.Android): Android.Widget buttons (Button, CompoundButton, CheckBox, RadioButton, RadioGroup).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
			Clickable = true;
			Focusable = true;
		}

		public Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Clickable = true;
			Focusable = true;
		}
	}

	/// <summary>A two-state button; a click toggles it.</summary>
	public abstract class CompoundButton : Button
	{
		private bool isChecked;

		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		internal override void ApplyAttributes(IAttributeSet attrs)
		{
			base.ApplyAttributes(attrs);
			if (Attr(attrs, "checked") == "true")
				isChecked = true;
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				// Android does not call its listeners again while they are running for this
				// button, but here a handler that sets Checked again raises a nested CheckedChange
				// at once.
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
				OnCheckedChanged(value);
			}
		}

		internal virtual void OnCheckedChanged(bool value)
		{
		}

		public virtual void Toggle() => Checked = !Checked;

		public override bool PerformClick()
		{
			Toggle();
			return base.PerformClick();
		}

		/// <summary>
		/// ToString adds a check mark, [x] or [ ], to the base string, which the real
		/// CompoundButton's ToString does not.
		/// </summary>
		public override string ToString() => base.ToString() + (Checked ? " [x]" : " [ ]");
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	/// <summary>Checked by a click, never unchecked by one; its radio group unchecks the others.</summary>
	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public override void Toggle()
		{
			if (!Checked)
				Checked = true;
		}

		internal override void OnCheckedChanged(bool value)
		{
			if (value && Parent is RadioGroup group)
				group.ChildChecked(this);
		}
	}

	public class RadioGroup : LinearLayout
	{
		private int checkedId = -1;

		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId)
			{
				CheckedId = checkedId;
			}

			public int CheckedId { get; }
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public int CheckedRadioButtonId => checkedId;

		public void Check(int id)
		{
			if (id != -1 && id == checkedId)
				return;
			if (id == -1)
			{
				ClearCheck();
				return;
			}
			if (FindViewById(id) is RadioButton button)
				button.Checked = true;
			else
				SetCheckedId(id);
		}

		public void ClearCheck()
		{
			foreach (var child in Children)
				if (child is RadioButton rb)
					rb.Checked = false;
			SetCheckedId(-1);
		}

		internal void ChildChecked(RadioButton button)
		{
			foreach (var child in Children)
				if (child is RadioButton rb && rb != button)
					rb.Checked = false;
			SetCheckedId(button.Id);
		}

		private void SetCheckedId(int id)
		{
			if (checkedId == id)
				return;
			checkedId = id;
			CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
		}

		public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
		{
			base.AddView(child, index, @params);
			if (child is RadioButton rb && rb.Checked)
				ChildChecked(rb);
		}
	}
}
