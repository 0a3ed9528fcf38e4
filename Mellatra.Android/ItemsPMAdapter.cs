/*
 * Loads the scheduled items of a PM work order and shows each one with a pass/fail radio group.
 * Changing the selection maps the checked button to a state, writes it into the loaded item and
 * saves it through Data.PmScheduledItems.Update. The row's id is the item's ID, and the group's
 * Tag holds the row position used to find the item again.
 */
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
    /// The scheduled items of a PM work order (parts, forms...): description, type and location, with pass and fail
    /// that mark the item (State 1 pass, 2 fail, 0 not done) and save it; read-only while the work order is assigned to a pool.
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

            var group = item.FindViewById<RadioGroup>(Resource.Id.passFailGroup);
            // The handler is detached while the group is set from the data, so Check does not
            // trigger a save, and any subscription left on a recycled row is removed.
            group.CheckedChange -= OnCheckedChange;
            group.Tag = pos;
            // Check(-1) clears the selection, which is how state 0 or any value other than 1 and 2
            // is shown.
            group.Check(dt.State == 1 ? Resource.Id.passBtn : dt.State == 2 ? Resource.Id.failBtn : -1);
            // Both buttons are disabled while the work order is assigned to a pool; with no pm
            // they stay enabled.
            item.FindViewById(Resource.Id.passBtn).Enabled = item.FindViewById(Resource.Id.failBtn).Enabled = pm == null || !pm.IsAssignedToPool;
            group.CheckedChange += OnCheckedChange;
            return item;
        }

        private void OnCheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            var scheduledItem = jobs[(int)((View)sender).Tag];
            // Any id other than pass or fail, such as -1 when the group is cleared, maps to state
            // 0.
            var state = e.CheckedId == Resource.Id.passBtn ? 1 : e.CheckedId == Resource.Id.failBtn ? 2 : 0;
            // An unchanged state means no save is needed.
            if (scheduledItem.State == state)
                return;

            scheduledItem.State = state;
            // The save result is discarded; the callback is empty.
            UiHelper.DataBindAsync((Activity)context, SaveItem(scheduledItem), saved => { }, false);
        }

        private static async Task<bool> SaveItem(PmScheduledItem scheduledItem)
        {
            await Data.PmScheduledItems.Update(scheduledItem);
            return true;
        }
    }
}
