/*
 * A TextView whose text is drawn turned 90 degrees about its centre. The canvas is saved before
 * rotating and restored after drawing, so the rotation does not affect later drawing.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Mellatra.Android
{
    public class TextViewRotate : TextView
    {
        public TextViewRotate(Context context) : base(context)
        {
        }

        public TextViewRotate(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            canvas.Save();
            canvas.Rotate(90, Width / 2, Height / 2);
            base.OnDraw(canvas);
            canvas.Restore();
        }
    }
}
