/*
 * A RelativeLayout panel with optional top and bottom titles around a table that is rebuilt from
 * infoList each time the view is attached to a window. Each tuple gives a row with a title cell
 * from Item2, added only when Item2 is non-empty, and a body cell from Item4. Item1 and Item3 are
 * not read here. LinkifyIndex lists positions in infoList whose body text is turned into links.
 * OnMeasure measures the height without a limit and writes the result into LayoutParameters, so
 * the panel takes its full content height.
 */
using Android.Content;
using Android.Graphics;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using System;
using System.Collections.Generic;
using System.Runtime;

namespace Mellatra.Android.Activities.Controller
{
    public class InfoPanel : RelativeLayout
    {
        private readonly TextView topTitle;
        private readonly TextView bottomTitle;

        /// <summary>
        /// Must be non-null, with a non-null Item2 in every tuple, by the time the view is
        /// attached, because SetupInfo iterates it and reads Item2.Length.
        /// </summary>
        public List<Tuple<string, string, string, string>> infoList { get; set; }
        /// <summary>
        /// Holds positions in infoList. When null, no body is linkified.
        /// </summary>
        public List<int> LinkifyIndex { get; set; }

        public string TopTitleContentDescription
        {
            get
            {
                return topTitle.ContentDescription;
            }
            set
            {
                topTitle.ContentDescription = value;
            }
        }

        public string BottomTitleContentDescription
        {
            get
            {
                return bottomTitle.ContentDescription;
            }
            set
            {
                bottomTitle.ContentDescription = value;
            }
        }

        public string TopTitle
        {
            get { return topTitle.Text; }
            set { topTitle.Text = value; }
        }

        public string BottomTitle
        {
            get { return bottomTitle.Text; }
            set { bottomTitle.Text = value; }
        }

        public bool ShowTopTitle
        {
            get { return topTitle.Visibility == ViewStates.Visible; }
            set { topTitle.Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        public bool ShowBottomTitle
        {
            get { return bottomTitle.Visibility == ViewStates.Visible; }
            set { bottomTitle.Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        public int LayoutBelowResource { get; set; }

        public InfoPanel(Context context) : this(context, null)
        {
        }

        public InfoPanel(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Inflating into this puts topTitle and bottomTitle among this view's children, so the
            // FindViewById calls below can find them.
            LayoutInflater.From(context).Inflate(Resource.Layout.view_info_panel, this);

            topTitle = FindViewById<TextView>(Resource.Id.topTitle);
            bottomTitle = FindViewById<TextView>(Resource.Id.bottomTitle);

        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Runs on every attach. SetupInfo first clears the table, so rows are not duplicated.
            SetupInfo();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Unspecified mode lets the children take whatever height they need. The size
            // int.MaxValue >> 2 fits in the size bits of a measure spec.
            var customHeightMeasureSpec = MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.Unspecified);

            base.OnMeasure(widthMeasureSpec, customHeightMeasureSpec);

            // Writes the measured height into the layout params, so the parent gives the panel its
            // full content height. LayoutParameters must already be set.
            this.LayoutParameters.Height = MeasuredHeight;
        }

        void SetupInfo()
        {
            var table = FindViewById<TableLayout>(Resource.Id.tableLayout);
            table.RemoveAllViews();

            foreach (var info in infoList)
            {
                var infoRow = new TableRow(Context);

                // Rows with an empty title get only a body cell.
                if(info.Item2.Length > 0)
                {
                    var infoTitle = new TextView(Context);
                    infoTitle.Text = info.Item2;
                    infoTitle.SetTextAppearance(Context, Resource.Style.infoViewTitleStyle);
                    infoTitle.SetTextColor(Color.Black);
                    infoRow.AddView(infoTitle);
                }
                            

                var infoBody = new TextView(Context);
                // A blank Item4 is shown as "-", except when Item2 equals the localized
                // "No_Devices" text, where the blank value is shown as it is. For example, ("",
                // "Phone", "", " ") shows "-".
                infoBody.Text = String.IsNullOrWhiteSpace(info.Item4) && info.Item2 != AppGlobal.Resources.GetString("No_Devices") ? "-" : info.Item4;
                if(LinkifyIndex != null)
                {
                    // IndexOf uses the value equality of Tuple, so two identical tuples both
                    // resolve to the first one's position.
                    if (LinkifyIndex.Contains(infoList.IndexOf(info)))
                    {
                        // MatchOptions.All asks Linkify to detect every link kind it supports in
                        // the body text.
                        Linkify.AddLinks(infoBody, MatchOptions.All);
                    }
                }

                infoBody.SetPadding(10, 0, 0, 0);
                infoBody.SetTextAppearance(Context, Resource.Style.infoViewTitleStyle);
                infoBody.SetTextColor(Resources.GetColor(Resource.Color.theme_textcolor));
                infoRow.AddView(infoBody);
                table.AddView(infoRow);
            }
        }
    }
}
