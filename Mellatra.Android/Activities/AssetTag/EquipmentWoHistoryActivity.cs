/*
 * Lists the work-order history for one piece of equipment. OnCreate reads the equipment id from
 * the intent, finds the list and the no-data text, and starts an asynchronous fetch. The fetch's
 * callback either fills the list or shows a "No_History" message. The header-color override also
 * checks connectivity and, when offline, shows a blocking dialog that returns to Home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.AssetTag.Adapters;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.AssetTag
{
    [Activity(Label = "EquipmentWoHistoryActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EquipmentWoHistoryActivity : ScreenBase
    {
        /// <summary>
        /// Intent extra key for the equipment id; a missing extra becomes 0.
        /// </summary>
        public static String INTENT_KEY_EQUIP_ID_FOR_HISTORY = "passing_equip_id_for_history";

        private int mEquipmentId;
        private ListView mEquipWoListview;
        /// <summary>
        /// Created on the first non-empty result and reused afterwards, so later results only
        /// replace its data.
        /// </summary>
        private WoHistoryListAdapter mWoHistoryListAdapter;
        /// <summary>
        /// Offline dialog, kept so it can be dismissed when connectivity returns or replaced by a
        /// new one.
        /// </summary>
        private AlertDialog alert;
        private TextView noWoTv;

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

            SetContentView (Resource.Layout.EquipmentWoHistoryActivity);

            // Runs this class's override, so the connectivity check also happens when the screen
            // is created.
            SetHeaderBackgroundColor(Resource.Color.eq_detail_inactive_color);
            SetHeaderTitle (AppGlobal.Resources.GetString ("WO_History").ToUpper ());

            FindViewById(Resource.Id.gps_text_view).Visibility = ViewStates.Invisible;

            mEquipmentId = Intent.GetIntExtra (INTENT_KEY_EQUIP_ID_FOR_HISTORY, 0);

            // Must come before the fetch, because the fetch's callback writes to mEquipWoListview
            // and noWoTv.
            initViews ();

            fetchEquipWoHistoryList (mEquipmentId);
        }

        private void initViews ()
        {
            mEquipWoListview = FindViewById<ListView> (Resource.Id.equipWOListview);
            noWoTv = FindViewById<TextView> (Resource.Id.no_data_wo_tv);
        }

        protected override void OnResume ()
        {
            ScreenName = AnalyticsConstants.Screens.EQ_WO_HISTORY;
            base.OnResume ();
        }

        /// <summary>
        /// Shows a loading indicator, then queries the history using mEquipmentId as a string. In
        /// the callback, a null or empty result shows the No_History text. Otherwise the text is
        /// hidden, the adapter is created or given the new array, and it is notified. StopLoading
        /// runs on both branches.
        /// </summary>
        private void fetchEquipWoHistoryList (int equipmentId)
        {
            UiHelper.StartLoading(this, AppGlobal.Resources.GetString("loading"));
            UiHelper.DataBindAsync<List<EquipmentWorkOrder>> (this,
                                                              Core.Data.Equipments.GetWorkOrdersHistoryForEquipments
                                                              (mEquipmentId.ToString () ?? ""),
                                                              result => {
                                                                  if (result != null && result.ToArray ().Length != 0) {
                                                                      noWoTv.Visibility = ViewStates.Gone;
                                                                      // Any exception while building or refreshing the
                                                                      // adapter is caught and ignored, so the loading
                                                                      // indicator below is still stopped.
                                                                      try {
                                                                          if (mWoHistoryListAdapter == null) {
                                                                              mWoHistoryListAdapter = new WoHistoryListAdapter (
                                                                                  this, result.ToArray ());
                                                                              mEquipWoListview.Adapter = mWoHistoryListAdapter;
                                                                          } else {
                                                                              // On the reuse path, replacing data alone does not
                                                                              // redraw the list; the NotifyDataSetChanged call
                                                                              // below covers both paths.
                                                                              mWoHistoryListAdapter.data = result.ToArray ();
                                                                          }

                                                                          mWoHistoryListAdapter.NotifyDataSetChanged ();
                                                                      } catch (Exception) {
                                                                      }
                                                                  } else {
                                                                      noWoTv.Text = AppGlobal.Resources.GetString("No_History");
                                                                      noWoTv.Visibility = ViewStates.Visible;
                                                                  }
                                                                  UiHelper.StopLoading(this);
                                                              }
                                                              );
        }

        /// <summary>
        /// The connect argument decides the connectivity state when it is given, otherwise
        /// AppGlobal.IsOnline() does. When online, any dialog is dismissed. When offline, a dialog
        /// that can't be cancelled is built on the UI thread; its OK button finishes this screen
        /// and opens Home with ClearTop.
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
