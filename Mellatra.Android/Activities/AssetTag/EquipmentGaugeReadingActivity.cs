/*
 * Shows the gauge reading history for one piece of equipment. OnCreate reads the equipment id from
 * the intent, wires up the views, then loads the equipment's gauges asynchronously into a spinner
 * that can start with a prompt entry. Choosing a spinner item loads that gauge's readings on a
 * background task and shows them in the list. Tapping a reading whose value is below its minimum
 * or above its maximum shows an out-of-range message. The header-color override also checks
 * connectivity and, when offline, shows a blocking dialog that returns to Home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.PM.Adapters;
using Mellatra.Core;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.AssetTag
{
    [Activity(Label = "EquipmentGaugeReadingActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EquipmentGaugeReadingActivity : ScreenBase
    {
        /// <summary>
        /// Intent extra key under which callers pass the equipment id; OnCreate reads it and uses 0
        /// when the extra is absent.
        /// </summary>
        public static string INTENT_KEY_EQUIP_ID_FOR_GAUGE_READING = "passing_equip_id_for_gauge_reading";
        
        private Spinner gaugeDropDown;
        private int mEquipmentId;
        private ListView mGaugeReadingListView;
        /// <summary>
        /// Offline dialog built by SetHeaderBackgroundColor; it is kept so a later call can dismiss
        /// it before showing a new one or once the device is back online.
        /// </summary>
        private AlertDialog alert;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.EquipmentGaugeReadingActivity);

            // Runs this class's override, so the connectivity check happens as soon as the screen
            // is created.
            SetHeaderBackgroundColor(Resource.Color.eq_detail_inactive_color);
            SetHeaderTitle(AppGlobal.Resources.GetString("Gauge_Reading").ToUpper());

            FindViewById(Resource.Id.gps_text_view).Visibility = ViewStates.Invisible;

            mEquipmentId = Intent.GetIntExtra(INTENT_KEY_EQUIP_ID_FOR_GAUGE_READING, 0);
            // initViews must run first, because GetSetGaugeList's callback fills gaugeDropDown,
            // which is assigned there.
            initViews();
            GetSetGaugeList();
        }

        private void initViews()
        {
            gaugeDropDown = FindViewById<ASpinner>(Resource.Id.type_dropdown);
            gaugeDropDown.ItemSelected += OnGaugeSelected;
            mGaugeReadingListView = FindViewById<ListView>(Resource.Id.equip_gauge_listview);
            mGaugeReadingListView.ItemClick += OnClikcedGaugeReading;
            // Set as the list's EmptyView, so the list shows this message instead of rows whenever
            // its adapter has no items.
            View emptyView = GlobalHelper.GetNoDataView(this, AppGlobal.Resources.GetString("no_gauge_reading_history"));
            emptyView.FindViewById<TextView>(Resource.Id.no_result_tv).SetTextColor(Color.Black);
            mGaugeReadingListView.EmptyView = emptyView;
            FindViewById<TextView>(Resource.Id.gauge_reading_text).Text = AppGlobal.Resources.GetString("Reading");
            FindViewById<TextView>(Resource.Id.gauge_wo_text).Text = AppGlobal.Resources.GetString("Gauges_Workorder_Id");
            FindViewById<TextView>(Resource.Id.gauge_dt_text).Text = AppGlobal.Resources.GetString("Gauge_Recorded_On");
            FindViewById<LinearLayout>(Resource.Id.serial_number_layout).Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Shows an out-of-range message for a tapped reading. The list item is read through
        /// reflection: its Instance property holds the GaugeReading, and items without that
        /// property are ignored. Only readings that have a value are checked, and a bound counts
        /// only if it isn't marked missing. The below-minimum check returns early, so at most one
        /// message appears.
        /// </summary>
        private void OnClikcedGaugeReading(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Divisor for the whole-number tests below: x % 1 == 0 holds only when x has no
            // fractional part.
            decimal temp = 1;
            var item = mGaugeReadingListView.GetItemAtPosition(e.Position);
            var prop = item.GetType().GetProperty("Instance");
            if (prop != null)
            {
                GaugeReading gReading = prop.GetValue(item, null) as GaugeReading;
                if (!gReading.IsMissingValue) {
                    if (!gReading.IsMissingMinValue && gReading.Value < gReading.MinValue) {
                        // Whole bounds are printed without decimals: a MinValue of 5.00 gives "5",
                        // while 5.5 stays "5.5".
                        var data = gReading.MinValue % temp == 0;
                        UiHelper.ShowMessage(this, AppGlobal.Resources.GetString("lblBelow")+" " + (data ? Convert.ToInt32(gReading.MinValue).ToString() : gReading.MinValue.ToString()) + " " + gReading.UnitAbbreviation, AppGlobal.Resources.GetString("Gauge_Out_Of_Range"));
                        return;
                    }
                
                    if (!gReading.IsMissingMaxValue && gReading.Value > gReading.MaxValue) {
                        var maxValue = gReading.MaxValue % temp == 0;
                        UiHelper.ShowMessage(this, AppGlobal.Resources.GetString("lblAbove")+ " " + (maxValue ? Convert.ToInt32(gReading.MaxValue).ToString() : gReading.MaxValue.ToString()) + " " + gReading.UnitAbbreviation, AppGlobal.Resources.GetString("Gauge_Out_Of_Range"));
                    }
                }
            }
        }

        /// <summary>
        /// Loads the readings for the selected spinner item. The history call runs inside Task.Run,
        /// and DataBindAsync's callback then replaces the list adapter with a new one and stops the
        /// loading indicator.
        /// </summary>
        private void OnGaugeSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Captured before Task.Run, so the background work uses the selection made at this
            // moment.
            var gaugeId = (int)gaugeDropDown.SelectedItemId;
            UiHelper.DataBindAsync<IEnumerable<GaugeReading>>(this,
                                                              Task.Run(() => GetGaugeReadingHistory(gaugeId)),
                                                              result => {
            mGaugeReadingListView.Adapter = new GaugeReadingHistoryAdapter(this, result);
            // The no-result text is shown only for an empty result while the selected item id
            // isn't 0; in every other case it is set to Gone.
            if (mGaugeReadingListView.Adapter.Count == 0 && gaugeDropDown.SelectedItemId != 0)
            {
                FindViewById<TextView>(Resource.Id.no_result_tv).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.no_result_tv).Text = AppGlobal.Resources.GetString("no_gauge_reading_history");
            }
            else
            {
                FindViewById<TextView>(Resource.Id.no_result_tv).Visibility = ViewStates.Gone;
            }
                                                                  UiHelper.StopLoading(this);
                                                              });
        }

        protected override void OnResume()
        {
            ScreenName = AnalyticsConstants.Screens.EQ_GAUGE_READINGS;
            base.OnResume();
            // Calls the base version directly, so this class's offline check does not run on
            // resume; only the header color is reapplied.
            base.SetHeaderBackgroundColor(Resource.Color.eq_detail_inactive_color);
        }

        /// <summary>
        /// Fills the spinner. A prompt entry with ID 0 is put first unless there is exactly one
        /// gauge. For example, 3 gauges give 4 entries starting with "ChooseGauge", 0 gauges give
        /// only the "NoGauges" entry, and 1 gauge gives just that gauge. When the final list has
        /// one entry, that entry is selected explicitly.
        /// </summary>
        private void UpdateGaugeData(List<GenericListView> gauges)
        {
            var mDataSource = new List<GenericListView>();
            var defaultValue = new GenericListView { ID = 0 };
            if (gauges.ToList().Count > 0)
            {
                defaultValue.Name = AppGlobal.Resources.GetString("ChooseGauge");
            }
            else
            {
                defaultValue.Name = AppGlobal.Resources.GetString("NoGauges");
            }
            if (gauges.ToList().Count != 1)
            {
                mDataSource.Add(defaultValue);
            }
            mDataSource.AddRange(gauges);
            gaugeDropDown.Adapter = GetAdapter(mDataSource.ToList());
            ((ArrayAdapter)gaugeDropDown.Adapter).NotifyDataSetChanged();
            // This covers both the single-gauge case and the lone "NoGauges" entry.
            if (mDataSource.Count == 1)
            {
                gaugeDropDown.SetSelection(0);
            }
        }

        /// <summary>
        /// Fetches the equipment's gauges through DataBindAsync. The callback turns them into
        /// spinner entries, fills the spinner, then stops the loading indicator.
        /// </summary>
        private void GetSetGaugeList()
        {
            UiHelper.DataBindAsync<IEnumerable<GaugeReading>>(this,
                                                              Core.Data.GaugeReadings.GetGaugesForEquipment(mEquipmentId),
                                                              result => {
                                                                  UpdateGaugeData(convertGaugeToGenericListView(result.ToList()));
                                                                  UiHelper.StopLoading(this);
                                                              });
        }

        /// <summary>
        /// Keeps only each gauge's ID and GaugeTitle, in the original order.
        /// </summary>
        private List<GenericListView> convertGaugeToGenericListView(List<GaugeReading> gauges)
        {
            var tmpGauges = new List<GenericListView>();
            foreach (var gauge in gauges)
            {
                tmpGauges.Add(new GenericListView { ID = gauge.ID, Name = gauge.GaugeTitle });
            }

            return tmpGauges;
        }

        /// <summary>
        /// Uses the platform's stock spinner layouts; each row shows the item's ToString text.
        /// </summary>
        private ArrayAdapter<GenericListView> GetAdapter(List<GenericListView> gauges)
        {
            var adapter = new ArrayAdapter<GenericListView>(this, global::Android.Resource.Layout.SimpleSpinnerItem, gauges);
            adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
            return adapter;
        }

        /// <summary>
        /// Blocks on the task's Result. It is called only from inside Task.Run in OnGaugeSelected,
        /// so the wait happens off the UI thread.
        /// </summary>
        private IEnumerable<GaugeReading> GetGaugeReadingHistory(int gaugeId)
        {
            return Core.Data.GaugeReadings.GetReadingsByGuageId(gaugeId).Result;
        }

        /// <summary>
        /// Applies the header color, then acts on connectivity. The state comes from connect when
        /// it is given, otherwise from AppGlobal.IsOnline(). When online, any open offline dialog
        /// is dismissed; when offline, it is replaced on the UI thread by a new dialog that can't
        /// be cancelled.
        /// </summary>
        protected override void SetHeaderBackgroundColor(int cl, NetworkStatusChangedEventArgs connect = null)
        {
            base.SetHeaderBackgroundColor(cl, connect);
            if (connect != null ? connect.isConnect : AppGlobal.IsOnline())
            {
                if (alert != null)
                {
                    alert.Dismiss();
                }
            }
            else
            {
                RunOnUiThread(() =>
                {
                    if (alert != null)
                    {
                        alert.Dismiss();
                    }
                    // Because of SetCancelable(false), OK is the only way out. It finishes this
                    // screen and starts Home with ClearTop, which removes the activities above an
                    // existing Home.
                    alert = new AlertDialog.Builder(this)
                        .SetTitle(AppGlobal.Resources.GetString("Error").ToUpper())
                        .SetMessage(AppGlobal.Resources.GetString("no_internet"))
                        .SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, b) =>
                        {
                            Finish();
                            var intent = new Intent(this, typeof(Home));
                            intent.AddFlags(ActivityFlags.ClearTop);
                            StartActivity(intent);
                        }
                        )
                       .SetCancelable(false)
                       .Create();

                    alert.Show();
                });
            }
        }
    }
}
