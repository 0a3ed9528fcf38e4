/*
 * A TextView drawn turned a quarter turn: measuring and layout swap width and height, and Draw
 * rotates the canvas before the normal text drawing.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mellatra.Core;

namespace Mellatra.Android
{
    public class VerticalTextView : TextView
    {
		public VerticalTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		bool leftside = true;

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // Measures as horizontal text, then swaps so the view's width is the text's height.
            SetMeasuredDimension(MeasuredHeight, MeasuredWidth);
		}

		protected override bool SetFrame(int l, int t, int r, int b)
		{
            // The frame keeps the left and top edges but uses the bottom-top span as width and the
            // right-left span as height.
            return base.SetFrame(l, t, l + (b - t), t + (r - l));
		}

        public override void Draw(Canvas canvas)
		{
			// leftside is never changed from true, so the canvas shifts right by Height and turns
			// 90 degrees clockwise.
			if (leftside) {
                canvas.Translate(Height, 0f);
                canvas.Rotate(90f);
			} 
			else {
                canvas.Translate(0f, Width); 
                canvas.Rotate(-90f);
			}
            canvas.ClipRect(0f, 0f, Width, Height, Region.Op.Replace);
            base.Draw(canvas);
		}
    }
}
