/*
 * One-way tint binding: the bound value is cast to Color and applied as a SrcIn colour filter. The
 * image's visible pixels take that colour, and its transparency is kept.
 */
using System;

using Android.Graphics;
using Android.Widget;

using Cirrious.MvvmCross.Binding.Droid.Target;

namespace Mellatra.Android.Bindings
{
    public class ImageViewTintCustomBinding : MvxAndroidTargetBinding
    {
        protected ImageView ImageView
        {
            get { return (ImageView)Target; }
        }

        public ImageViewTintCustomBinding(ImageView target) : base(target) { }

        protected override void SetValueImpl(object target, object value)
        {
            var imageView = (ImageView)target;
            var color = (Color)value;

            imageView.ClearColorFilter();
            imageView.SetColorFilter(color, PorterDuff.Mode.SrcIn);
        }

        public override Type TargetType
        {
            get { return typeof(Color); }
        }
    }
}
