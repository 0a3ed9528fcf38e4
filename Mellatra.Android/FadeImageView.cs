/*
 * Shows the image fully opaque each time Visibility is set to Visible, then after ShowMilliseconds
 * (1.5 s) sets alpha to zero and hides it. FadeOut writes base.Visibility directly, so hiding does
 * not go back through the override and schedule another fade. The change is immediate, not
 * animated, and every Visible call posts its own delayed FadeOut.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Mellatra.Android
{
    /// <summary>
    /// An image that fades out again a moment after it is shown (the "saved" mark of a gauge row).
    /// </summary>
    public class FadeImageView : ImageView
    {
        private const long ShowMilliseconds = 1500;

        public FadeImageView(Context context) : this(context, null, 0) { }
        public FadeImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public FadeImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected FadeImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override ViewStates Visibility
        {
            get { return base.Visibility; }
            set
            {
                base.Visibility = value;
                if (value == ViewStates.Visible)
                {
                    Alpha = 1f;
                    PostDelayed(FadeOut, ShowMilliseconds);
                }
            }
        }

        private void FadeOut()
        {
            Alpha = 0f;
            base.Visibility = ViewStates.Invisible;
        }
    }
}
