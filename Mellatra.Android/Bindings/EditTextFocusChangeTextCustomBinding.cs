/*
 * Two-way binding for a numeric EditText. Values from the view model are shown as text, with null
 * shown as empty. Edits go back only when the field loses focus or Done is pressed: the text is
 * parsed to a decimal and rounded to two places, except in the quantity field. Event handlers are
 * attached in SubscribeToEvents and detached in Dispose.
 */
using System;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;


namespace Mellatra.Android.Bindings
{
    public class EditTextFocusChangeTextCustomBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Records that handlers were attached, so Dispose detaches them only in that case.
        /// </summary>
        private bool _subscribed;

        protected EditText EditText
        {
            get { return (EditText)Target; }
        }

        public EditTextFocusChangeTextCustomBinding(EditText view) : base(view)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            var view = EditText;
            if (view == null)
                return;

            value = value ?? string.Empty;

            view.Text = value.ToString();
        }

        public override MvxBindingMode DefaultMode
        {
            get { return MvxBindingMode.TwoWay; }
        }

        public override void SubscribeToEvents()
        {
            var editor = EditText;
            if (editor == null)
                return;

            editor.FocusChange += HandleFocusChange;
            editor.EditorAction += HandleEditorAction;
            _subscribed = true;
        }

        private void HandleEditorAction(object sender, TextView.EditorActionEventArgs editorActionEventArgs)
        {
            var editor = EditText;
            if (editor == null)
                return;

            // Only the Done action pushes a value; other editor actions are ignored.
            if (editorActionEventArgs.ActionId == global::Android.Views.InputMethods.ImeAction.Done)
            {
                FireRoundedText(editor.Text);
            }
        }

        private void HandleFocusChange(object sender, global::Android.Views.View.FocusChangeEventArgs e)
        {
            var editor = EditText;
            if (editor == null)
                return;

            // Fires when focus is lost, not when it is gained.
            if (!e.HasFocus)
            {
                FireRoundedText(editor.Text);
            }
        }

        private void FireRoundedText(string valueInText)
        {
            // Cleared text becomes "0", so emptying the field sends zero to the view model.
            valueInText = ConvertEmptyText(valueInText);

            decimal value;
            // Commas become dots before an invariant-culture parse, so "3,456" parses as 3.456.
            // Text that does not parse returns without updating the view model.
            if (!decimal.TryParse(valueInText.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value))
                return;
            if (EditText.Id != Resource.Id.quantity)
            {
                // Decimal Math.Round rounds midpoints to even by default: 3.456 gives 3.46, and
                // 2.345 gives 2.34.
                value = Math.Round(value, 2);
            }

            FireValueChanged(value);
        }

        private string ConvertEmptyText(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }

            return value;
        }

        public override Type TargetType
        {
            get { return typeof(string); }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var editor = EditText;
                if (editor != null && _subscribed)
                {
                    editor.FocusChange -= HandleFocusChange;
                    editor.EditorAction -= HandleEditorAction;
                    _subscribed = false;
                }
            }
            base.Dispose(isDisposing);
        }
    }
}
