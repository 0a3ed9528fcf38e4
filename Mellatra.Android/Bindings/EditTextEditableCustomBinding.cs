/*
 * MvvmCross target binding that switches an EditText between editable and not editable from a
 * bound boolean by setting its clickable and both focusable flags together.
 */
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;

namespace Mellatra.Android.Bindings
{
    public class EditTextEditableCustomBinding : MvxAndroidTargetBinding
    {
        public EditTextEditableCustomBinding(global::Android.Widget.EditText target) : base(target)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            global::Android.Widget.EditText editText = (global::Android.Widget.EditText)target;
            try
            {
                if (editText == null)
                    return;

                // The same boolean drives all three flags, so false makes the field ignore both
                // taps and focus.
                editText.Clickable = (bool)value;
                editText.Focusable = (bool)value;
                editText.FocusableInTouchMode = (bool)value;
            }
            catch(Exception exp)
            {
                MvxTrace.Error(exp.ToLongString());
                throw exp;
            }
        }

        public override Type TargetType => typeof(global::System.Boolean);
    }
}
