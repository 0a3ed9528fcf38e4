/*
 * MvvmCross target binding that tints a Drawable with a bound Color by replacing its colour filter
 * each time the value changes.
 */
using Cirrious.MvvmCross.Binding.Droid.Target;
using System;

namespace Mellatra.Android.Bindings
{
    public class DrawableTintCustomBinding : MvxAndroidTargetBinding
    {
        protected global::Android.Graphics.Drawables.Drawable Drawable => (global::Android.Graphics.Drawables.Drawable)this.Target;

        public DrawableTintCustomBinding(global::Android.Graphics.Drawables.Drawable target) : base(target)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            global::Android.Graphics.Drawables.Drawable drawable = (global::Android.Graphics.Drawables.Drawable)target;
            // Unboxing requires the bound value to be an Android Color; any other value, or null,
            // throws here.
            global::Android.Graphics.Color color = (global::Android.Graphics.Color)value;
            drawable.ClearColorFilter();
            // SrcIn keeps the drawable's own alpha shape and paints the colour inside it; the
            // earlier clear removes the previous filter first.
            drawable.SetColorFilter(color, global::Android.Graphics.PorterDuff.Mode.SrcIn);
        }

        public override Type TargetType => typeof(global::Android.Graphics.Color);
    }
}
