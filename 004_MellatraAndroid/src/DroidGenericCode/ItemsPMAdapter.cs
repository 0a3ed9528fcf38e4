using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android
{
    /// <summary>
    /// The scheduled items of a PM work order (parts, forms...): description, type and location, with a check
    /// that marks the item done (State 1) and saves it; read-only while the work order is assigned to a pool.
    /// </summary>
    public class ItemsPMAdapter : GeneralAdapter<PmScheduledItem>
    {
        private readonly WorkOrderPm pm;

        public ItemsPMAdapter(Context act, int workID, WorkOrderPm pm)
            : base(act, workID, Resource.Layout.PMItemsRow)
        {
            this.pm = pm;
        }

        protected override Task<IEnumerable<PmScheduledItem>> GetDataTask()
        {
            return Data.PmScheduledItems.GetByWorkOrder(wID);
        }

        protected override View LoadView(View item, PmScheduledItem dt, int pos)
        {
            item.Id = dt.ID;
            item.FindViewById<TextView>(Resource.Id.description).Text = dt.Sequence + ". " + dt.Description;
            item.FindViewById<TextView>(Resource.Id.type_txt).Text = dt.Type;
            item.FindViewById<TextView>(Resource.Id.location_name).Text = dt.Location;

            var check = item.FindViewById<CheckBox>(Resource.Id.checkBtn);
            check.CheckedChange -= OnCheckedChange;
            check.Tag = pos;
            check.Checked = dt.State != 0;
            check.Enabled = pm == null || !pm.IsAssignedToPool;
            check.CheckedChange += OnCheckedChange;
            return item;
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            var scheduledItem = jobs[(int)((View)sender).Tag];
            var state = e.IsChecked ? 1 : 0;
            if (scheduledItem.State == state)
                return;

            scheduledItem.State = state;
            UiHelper.DataBindAsync((Activity)context, SaveItem(scheduledItem), saved => { }, false);
        }

        private static async Task<bool> SaveItem(PmScheduledItem scheduledItem)
        {
            await Data.PmScheduledItems.Update(scheduledItem);
            return true;
        }
    }
}
