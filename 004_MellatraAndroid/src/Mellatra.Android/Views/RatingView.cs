using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Mellatra.Android.Views
{
    /// <summary>
    /// The rating of an inspection task: one button per value from 0 to Scale. Tapping a button sets Rating
    /// (RatingChanged) and raises Click. The chosen button is shown selected, in red when the task requires correction.
    /// </summary>
    public class RatingView : LinearLayout
    {
        private int? rating;
        private int? scale;
        private bool requiresCorrection;

        public event EventHandler RatingChanged;

        public RatingView(Context context) : this(context, null, 0) { }
        public RatingView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public RatingView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected RatingView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int? Rating
        {
            get { return rating; }
            set
            {
                if (rating == value)
                    return;
                rating = value;
                ShowRating();
                RatingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int? Scale
        {
            get { return scale; }
            set
            {
                if (scale == value)
                    return;
                scale = value;
                CreateButtons();
            }
        }

        public bool RequiresCorrection
        {
            get { return requiresCorrection; }
            set
            {
                requiresCorrection = value;
                ShowRating();
            }
        }

        private void CreateButtons()
        {
            RemoveAllViews();
            for (int value = 0; scale.HasValue && value <= scale.Value; value++)
            {
                var button = new Button(Context) { Text = value.ToString(), Tag = value };
                button.Click += OnValueClick;
                AddView(button);
            }
            ShowRating();
        }

        private void OnValueClick(object sender, EventArgs e)
        {
            Rating = (int)((Button)sender).Tag;
            PerformClick();
        }

        private void ShowRating()
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var button = (Button)GetChildAt(i);
                bool chosen = rating.HasValue && (int)button.Tag == rating.Value;
                button.Selected = chosen;
                button.SetTextColor(chosen && requiresCorrection ? Color.Red : Color.Black);
            }
        }
    }
}
