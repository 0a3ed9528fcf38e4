/*
 * Shows the reading history of one gauge as a list with localized column headers and an
 * empty-state message; the gauge is passed in as JSON in the launching intent. OnCreate first
 * checks connectivity, then deserializes the gauge reading, styles the header, installs the empty
 * view and calls GenerateList. GenerateList needs _gaugeReading already set, because it reads the
 * title and gauge id from it. Tapping a row shows a message only when that reading lies outside
 * its minimum or maximum bound.
 */
using System;
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android;
using Mellatra.Android.Activities;
using Mellatra.Android.Activities.PM.Adapters;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Employees.Api.Models;
using Newtonsoft.Json;

namespace Mellatra.Android.Activities.PM
{
    [Activity(
        Label = "PMGaugeHistory",
        ScreenOrientation = ScreenOrientation.Portrait,
        LaunchMode = LaunchMode.SingleTask,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class PMGaugeHistory : ScreenBase
    {
        private ListView list;
        private LinearLayout _rootView;
        private GaugeReading _gaugeReading;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PMGaugeHistoryScreen);

            // When offline, an error is shown whose callback leaves the screen through the base
            // back-press handling; the rest of OnCreate still runs.
            OnNetworkStatusChanged();

            // The extra under GaugesAdapter.INTENT_GAUGE_READING_FOR_HISTORY must hold a
            // serialized GaugeReading, whose GaugeId and GaugeTitle drive the rest of the screen.
            _gaugeReading = JsonConvert.DeserializeObject<GaugeReading>(Intent.Extras.GetString(GaugesAdapter.INTENT_GAUGE_READING_FOR_HISTORY));

            //Remove the Right Image 
            FindViewById<ImageView>(Resource.Id.right_imageView).Visibility = ViewStates.Invisible;
            //Initialise List View
            list = FindViewById<ListView>(Resource.Id.listView);
            list.ItemClick += OnClikcedGaugeReading;

            //Header
            SetHeaderBackgroundColor(Resource.Drawable.pm_header_gradient_color);
            FindViewById<LinearLayout>(Resource.Id.toolbar_container).Visibility = ViewStates.Invisible;
            // GetDimension returns pixels, and dividing by screen density converts them to
            // density-independent units before they reach the font size setters.
            SetHeaderTitleFontSize(Resources.GetDimension(Resource.Dimension.list_text_size_large) / Resources.DisplayMetrics.Density);
            SetHeaderNoInternetTitleFontSize(Resources.GetDimension(Resource.Dimension.toolbar_text_size_smaller)/ Resources.DisplayMetrics.Density);

            _rootView = FindViewById<LinearLayout>(Resource.Id.root_view);
            View noDataView = GlobalHelper.GetNoDataView(this, AppGlobal.Resources.GetString("no_gauge_reading_history"));
            noDataView.FindViewById<TextView>(Resource.Id.no_data_textlabel).SetTextColor(Color.Black);
            // The no-data view becomes the list's empty view and is added to the root layout,
            // since an empty view must be in the view hierarchy to be shown.
            list.EmptyView = noDataView;
            _rootView.AddView(list.EmptyView);
            GenerateList();
        }

        /// <summary>
        /// The onclikced gauge reading.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">AdapterView</param>
        private void OnClikcedGaugeReading(object sender, AdapterView.ItemClickEventArgs e)
        {
            const decimal PERCENTAGE_CONSTANT = 1;
            // The adapter item comes back as a Java-side wrapper whose Instance property, read by
            // reflection, yields the GaugeReading. When no such property exists, the tap does
            // nothing.
            var item = this.list.GetItemAtPosition(e.Position);
            PropertyInfo pi = item.GetType().GetProperty("Instance");
            if (pi != null)
            {
                GaugeReading gaugeReading = pi.GetValue(item, null) as GaugeReading;
                if (!gaugeReading.IsMissingValue)
                {
                    // Below-minimum takes precedence over above-maximum, matching the order of the
                    // red and amber markers in the history rows.
                    if (!gaugeReading.IsMissingMinValue && gaugeReading.Value < gaugeReading.MinValue)
                    {
                        //Error message Below
                        decimal? minValue = gaugeReading.MinValue;
                        // Whole bounds are shown without decimals: a minimum of 10.0 reads "10",
                        // while 10.5 stays "10.5".
                        bool isInteger = 0 == (minValue % PERCENTAGE_CONSTANT);
                        UiHelper.ShowMessage(this, AppGlobal.Resources.GetString("lblBelow") + " " + (isInteger ? ((int)minValue.Value).ToString() : minValue.ToString()) + " " + gaugeReading.UnitAbbreviation, AppGlobal.Resources.GetString("Gauge_Out_Of_Range"));
                    }
                    else if (!gaugeReading.IsMissingMaxValue && gaugeReading.Value > gaugeReading.MaxValue)
                    {
                        //Error message Above
                        decimal? maxValue = gaugeReading.MaxValue;
                        bool isInteger =0 == (maxValue % PERCENTAGE_CONSTANT);
                        UiHelper.ShowMessage(this, AppGlobal.Resources.GetString("lblAbove") + " " + (isInteger ? ((int)maxValue.Value).ToString() : maxValue.ToString()) + " " + gaugeReading.UnitAbbreviation, AppGlobal.Resources.GetString("Gauge_Out_Of_Range"));
                    }
                }
            }
        }

        private void OnNetworkStatusChanged()
        {
            if (!AppGlobal.IsOnline())
                UiHelper.NotifyError(this, AppGlobal.Resources.GetString("no_internet"), () => base.OnBackPressed());
        }

        /// <summary>
        /// Generates the list.
        /// </summary>
        protected void GenerateList()
        {
            SetHeaderTitle(_gaugeReading.GaugeTitle);
            //Row headers
            FindViewById<TextView>(Resource.Id.tvReadings).Text = AppGlobal.Resources.GetString("Reading");
            FindViewById<TextView>(Resource.Id.tvInspectionId).Text = AppGlobal.Resources.GetString("Gauges_Workorder_Id");
            FindViewById<TextView>(Resource.Id.tvRecordedOn).Text = AppGlobal.Resources.GetString("Gauge_Recorded_On");

            list.Adapter = new Adapters.GaugeReadingHistoryAdapter(this, this.GetGaugeReadingHistory());
        }

        private System.Collections.Generic.IEnumerable<GaugeReading> GetGaugeReadingHistory()
        {
            // Waits on the task's Result, so this call blocks until the readings for the gauge are
            // returned.
            return GaugeReadings.GetReadingsByGuageId(_gaugeReading.GaugeId).Result;
        }
    }
}
