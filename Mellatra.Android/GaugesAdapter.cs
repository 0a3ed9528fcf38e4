/*
 * Loads the gauge readings of a PM work order and draws one row per reading. A tap on the value
 * field goes through the base class's row click, so the row's id, which is the reading's ID,
 * becomes SelectedItemID. After a value is saved, UpdateDataAfterSave stores it and marks that
 * position, and the next draw of that row shows the saved mark once. The History link serializes
 * the reading to JSON for PMGaugeHistory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.PM;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using Newtonsoft.Json;

namespace Mellatra.Android
{
    /// <summary>
    /// The gauges of a PM work order: one row per gauge reading with its title, unit and range, the reading
    /// (edited in place by PMGauges), the "saved" mark and a link to the gauge's reading history.
    /// The row's id is the reading's ID; its gaugePos text is the row's position.
    /// </summary>
    public class GaugesAdapter : GeneralAdapter<GaugeReading>
    {
        public const string INTENT_GAUGE_READING_FOR_HISTORY = "gauge_reading_for_history";

        /// <summary>
        /// The position whose row shows the saved mark on its next draw; -1 means none.
        /// </summary>
        private int savedPosition = -1;

        public GaugesAdapter(Context act, int workID)
            : base(act, workID, Resource.Layout.PMGaugesRow)
        {
        }

        protected override Task<IEnumerable<GaugeReading>> GetDataTask()
        {
            return Data.GaugeReadings.GetByWorkOrder(wID);
        }

        public void UpdateDataAfterSave(int position, decimal? value)
        {
            // position indexes the loaded readings and must lie within jobs.
            jobs[position].Value = value;
            savedPosition = position;
            NotifyDataSetChanged();
        }

        protected override View LoadView(View item, GaugeReading dt, int pos)
        {
            item.Id = dt.ID;

            item.FindViewById<TextView>(Resource.Id.title).Text = string.IsNullOrEmpty(dt.UnitAbbreviation)
                ? dt.GaugeTitle
                : string.Format("{0} ({1})", dt.GaugeTitle, dt.UnitAbbreviation);
            item.FindViewById<TextView>(Resource.Id.gaugePos).Text = pos.ToString();

            var valueText = item.FindViewById<EditText>(Resource.Id.gauge_value_text);
            valueText.Text = Convert.ToString(dt.Value);
            // The field cannot take focus, so tapping it opens no keyboard here; the tap is
            // handled as a row click instead.
            valueText.Focusable = false;
            valueText.FocusableInTouchMode = false;
            // Rows are recycled, so the handler is removed before it is added again, leaving one
            // subscription per view.
            valueText.Click -= OnValueClick;
            valueText.Click += OnValueClick;

            var historyText = item.FindViewById<TextView>(Resource.Id.view_history_txt);
            historyText.Text = AppGlobal.Resources.GetString("History");
            // The row position in Tag lets OnHistoryClick find the reading this link belongs to.
            historyText.Tag = pos;
            historyText.Click -= OnHistoryClick;
            historyText.Click += OnHistoryClick;

            if (pos == savedPosition)
            {
                // The mark is cleared on the first draw, so a later redraw of the same row hides
                // it instead of showing it again.
                savedPosition = -1;
                item.FindViewById<FadeImageView>(Resource.Id.gaugesSaved).Visibility = ViewStates.Visible;
            }
            else
            {
                item.FindViewById<FadeImageView>(Resource.Id.gaugesSaved).Visibility = ViewStates.Invisible;
            }

            return item;
        }

        private void OnValueClick(object sender, EventArgs e)
        {
            OnItemClick(sender, e);
        }

        private void OnHistoryClick(object sender, EventArgs e)
        {
            var reading = jobs[(int)((View)sender).Tag];
            var intent = new Intent(context, typeof(PMGaugeHistory));
            intent.PutExtra(INTENT_GAUGE_READING_FOR_HISTORY, JsonConvert.SerializeObject(reading));
            context.StartActivity(intent);
        }
    }
}
