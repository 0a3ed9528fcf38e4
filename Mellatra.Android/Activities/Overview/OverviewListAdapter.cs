/*
 * GenerateList builds the list of overview captions from the signed-in user's rights and notifies
 * the list; until it runs, the array is empty and Count is 0. All rows share one click handler,
 * which passes the clicked row view as sender to ItemSelectEvent. GetView sets each row's Id to
 * its position on every bind.
 */
namespace Mellatra.Android.Activities.Overview
{
    using System;
    using System.Collections.Generic;

    using Mellatra.Core;

    using global::Android.Views;
    using global::Android.Widget;

    /// <summary>
    /// The overviews the user may open (tenant requests, emergency communications, property inspections),
    /// under the same rights as UiHelper.OverviewScreenToShow. A tap on a row raises ItemSelectEvent with the row,
    /// whose overview_name text names the overview.
    /// </summary>
    public class OverviewListAdapter : BaseAdapter<string>
    {
        private readonly OverviewList context;
        /// <summary>
        /// Starting with an empty array lets Count and GetView work before GenerateList is called.
        /// </summary>
        private string[] overviews = new string[0];

        public event EventHandler ItemSelectEvent;

        public OverviewListAdapter(OverviewList context)
        {
            this.context = context;
        }

        public void GenerateList()
        {
            var list = new List<string>();
            var user = AppGlobal.User;
            // Without a user the list stays empty. Captions are added in a fixed order, so
            // positions shift when an earlier right is absent.
            if (user != null)
            {
                if (user.ShowTR)
                    list.Add(AppGlobal.Resources.GetString("Tenant_Requests"));
                // Permissions are compared as integers: at least 1 for this entry and at least 2
                // for inspections, which also need both of their flags.
                if (user.ShowEmergencySection && (int)user.NotificationPermission >= 1)
                    list.Add(AppGlobal.Resources.GetString("Emergency"));
                if (user.IsAvailablePI && user.ShowPI && (int)user.CanViewInspections >= 2)
                    list.Add(AppGlobal.Resources.GetString("Property_Inspections"));
            }

            overviews = list.ToArray();
            NotifyDataSetChanged();
        }

        public override int Count
        {
            get { return overviews.Length; }
        }

        public override string this[int position]
        {
            get { return overviews[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = context.LayoutInflater.Inflate(Resource.Layout.overview_list_item, parent, false);
                // The handler is subscribed only on inflation, so a recycled row never gets a
                // second handler that would raise ItemSelectEvent twice.
                convertView.Clickable = true;
                convertView.Click += OnItemSelected;
            }

            // This is set on every bind because a recycled row can move to another position.
            convertView.Id = position;
            convertView.FindViewById<TextView>(Resource.Id.overview_name).Text = overviews[position];
            return convertView;
        }

        private void OnItemSelected(object sender, EventArgs e)
        {
            ItemSelectEvent?.Invoke(sender, e);
        }
    }
}
