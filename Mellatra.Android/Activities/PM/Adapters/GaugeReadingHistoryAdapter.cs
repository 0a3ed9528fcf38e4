/*
 * Fills the gauge reading history list with one freshly inflated row per reading, showing its
 * value, date, work order display id and an out-of-range marker. On construction it also shows or
 * hides the activity's recent-completed-tasks header, depending on whether any readings exist, so
 * that header must already be in the activity's layout. Count, the indexer and GetView each walk
 * the readings sequence again.
 */
namespace Mellatra.Android.Activities.PM.Adapters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Android.App;
    using global::Android.Content;
    using global::Android.Views;
    using global::Android.Widget;
    using Mellatra.Core;
    using static Mellatra.Core.Data;
    using Mellatra.Employees.Api.Models;

    public class GaugeReadingHistoryAdapter : BaseAdapter<GaugeReading>
    {
        private Activity _activity;

        private IEnumerable<GaugeReading> _readings;

        public GaugeReadingHistoryAdapter(Activity activity, IEnumerable<GaugeReading> readings)
        {
            this._activity = activity;
            this._readings = readings;
            this.RemoveHeaderIfNotRequried();
        }

        private void RemoveHeaderIfNotRequried()
        {
            LinearLayout recentCompletedTasksHeader = _activity.FindViewById<LinearLayout>(Resource.Id.recent_completed_tasks_header);
            // An empty sequence hides the header with Gone, so it takes no space. Count() here
            // needs a non-null sequence, unlike the Count property.
            if (_readings.Count() == 0)
            {
                recentCompletedTasksHeader.Visibility = ViewStates.Gone;
            }
            else
            {
                recentCompletedTasksHeader.Visibility = ViewStates.Visible;
            }
        }


        public override int Count
        {
            get
            {
                if (this._readings != null)
                    return this._readings.Count();
                return 0;
            }
        }

        public override GaugeReading this[int position]
        {
            // Copies the whole sequence into an array on every call just to pick one element.
            get { return this._readings.ToArray()[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            const decimal PERCENTAGE_CONSTANT = 1;
            var item = this._readings.ElementAt(position);
            // convertView is not reused; a new row is inflated for every position.
            var bindingResult = convertView = this._activity.LayoutInflater.Inflate(Resource.Layout.PMGaugeHistoryScreenRow, parent, false);
            if (item.IsMissingValue)
            {
                convertView.FindViewById<TextView>(Resource.Id.gaugeValues).Text = AppGlobal.Resources.GetString("Missing");
            }
            else
            {
                decimal? _myValue = item.Value;
                // A remainder of zero after division by 1 means a whole number, which is then
                // shown without decimals: 12.00 gives "12", while 12.50 stays "12.50". A null
                // value makes the comparison false and prints an empty string before the unit.
                bool isInteger = 0 == (_myValue% PERCENTAGE_CONSTANT);
               convertView.FindViewById<TextView>(Resource.Id.gaugeValues).Text = (isInteger ? ((int)_myValue).ToString() : _myValue.ToString()) + " " + item.UnitAbbreviation;
                
            }
            convertView.FindViewById<TextView>(Resource.Id.gaugeRecordedDate).Text = item.DateReadingTaken.Value.ToString(AppGlobal.Resources.GetString("Local_Date_Format")) ?? string.Empty;
            convertView.FindViewById<TextView>(Resource.Id.gaugeWorkorderID).Text = item.DisplayId ?? string.Empty;
            var imgInd = convertView.FindViewById<ImageView>(Resource.Id.gaugeIndicator);
            // Below-minimum is checked first, so the red marker wins. A missing value, or a
            // missing bound, skips that check.
            if (!item.IsMissingMinValue && !item.IsMissingValue && item.Value < item.MinValue)
            {
                imgInd.Visibility = ViewStates.Visible;
                imgInd.SetBackgroundResource(Resource.Mipmap.image_notice_red);
            }
            else if (!item.IsMissingMaxValue && !item.IsMissingValue && item.Value > item.MaxValue)
            {
                imgInd.Visibility = ViewStates.Visible;
                imgInd.SetBackgroundResource(Resource.Mipmap.image_notice_amber);
            }
            else
            {
                // Invisible rather than Gone keeps the space the marker occupies.
                imgInd.Visibility = ViewStates.Invisible;
            }
            return bindingResult;
        }
    }

}
