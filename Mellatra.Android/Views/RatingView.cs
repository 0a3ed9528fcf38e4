/*
 * The chosen value lives in a nullable int, and the buttons' looks follow it: setting Scale
 * rebuilds the buttons, and each change of Rating or RequiresCorrection repaints them through
 * ShowRating.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Mellatra.Core.ViewModels.Inspection.MyWorks;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;

namespace Mellatra.Android.Views
{
    /// <summary>
    /// The rating of an inspection task: one button per definition of its Scale, named by its text; a definition
    /// without a value is N/A (InspectionTaskViewModel.RatingNotApplicable). Tapping a button sets Rating
    /// (RatingChanged) and raises Click. The chosen button is shown selected, in red when the task requires correction.
    /// </summary>
    public class RatingView : LinearLayout
    {
        /// <summary>
        /// Null means no button is chosen.
        /// </summary>
        private int? rating;
        private IEnumerable<ScaleDefinitionVM> scale;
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
                // Setting the same value neither repaints nor raises RatingChanged, so tapping the
                // chosen button again raises only Click.
                if (rating == value)
                    return;
                rating = value;
                ShowRating();
                RatingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerable<ScaleDefinitionVM> Scale
        {
            get { return scale; }
            set
            {
                // Reference comparison: assigning the same collection instance does not rebuild
                // the buttons even if its contents changed.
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
            foreach (var definition in scale ?? new ScaleDefinitionVM[0])
            {
                // The tag holds the value ShowRating compares with Rating; a definition without a
                // value gets RatingNotApplicable so N/A can be chosen and matched like any other
                // value.
                var button = new Button(Context) { Text = definition.Text, Tag = definition.Value ?? InspectionTaskViewModel.RatingNotApplicable };
                button.Click += OnValueClick;
                AddView(button);
            }
            ShowRating();
        }

        private void OnValueClick(object sender, EventArgs e)
        {
            // Rating is set before Click is raised, so Click handlers already see the new value.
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
                // RequiresCorrection colours only the chosen button; the other buttons stay black.
                button.SetTextColor(chosen && requiresCorrection ? Color.Red : Color.Black);
            }
        }
    }
}
