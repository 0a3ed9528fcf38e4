/*
 * Binds each EquipmentWorkOrder of the array to a WoHistoryListItem row and keeps a view holder in
 * the row's Tag, so a recycled row skips inflation and view lookups. GetView rewrites every text
 * and visibility it uses on each call, so a reused row shows nothing from its previous work order.
 * On-demand orders show a fixed caption as title and hide the frequency. TaskText turns the task
 * list into numbered lines.
 */
namespace Mellatra.Android.Activities.AssetTag.Adapters
{
    using System;
    using System.Collections.Generic;

    using global::Android.App;
    using global::Android.Views;
    using global::Android.Widget;

    using Mellatra.Core;
    using Mellatra.Employees.Api.Models;

    /// <summary>
    /// The work order history of a piece of equipment: per work order its priority, title, frequency, id,
    /// last action and its date, the employee it is assigned to and its tasks.
    /// </summary>
    public class WoHistoryListAdapter : BaseAdapter<EquipmentWorkOrder>
    {
        private readonly Activity context;

        /// <summary>
        /// This may be null, which Count reports as 0. The indexer and GetView read it directly, so
        /// a caller that replaces it must call NotifyDataSetChanged to keep the list in step.
        /// </summary>
        public EquipmentWorkOrder[] data;

        public WoHistoryListAdapter(Activity context, EquipmentWorkOrder[] data)
        {
            this.context = context;
            this.data = data;
        }

        public override EquipmentWorkOrder this[int position]
        {
            get { return data[position]; }
        }

        public override int Count
        {
            get { return data == null ? 0 : data.Length; }
        }

        public override long GetItemId(int position)
        {
            // The row id is the position, not a work order ID.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            WoHistoryListItemViewHolder holder;
            // A recycled row without a holder in its Tag is not reused; a fresh row is inflated
            // instead.
            if (convertView != null && convertView.Tag != null)
            {
                holder = (WoHistoryListItemViewHolder)convertView.Tag;
            }
            else
            {
                // Passing false uses parent only for layout parameters; the list adds the returned
                // row itself.
                convertView = context.LayoutInflater.Inflate(Resource.Layout.WoHistoryListItem, parent, false);
                holder = new WoHistoryListItemViewHolder(convertView);
                convertView.Tag = holder;
            }

            var workOrder = data[position];
            bool onDemand = workOrder.WorkOrderType == WorkOrderType.OnDemand;

            holder.priorityTv.Text = workOrder.Priority.ToString();
            holder.titleTv.Text = onDemand ? AppGlobal.Resources.GetString("OnDemand") : workOrder.WorkOrderTitle ?? string.Empty;

            holder.frequencyTv.Visibility = onDemand ? ViewStates.Gone : ViewStates.Visible;
            if (!onDemand)
                holder.frequencyTv.Text = AppGlobal.Resources.GetString(workOrder.Frequency, workOrder.Period);

            holder.woIdTv.Visibility = string.IsNullOrEmpty(workOrder.DisplayId) ? ViewStates.Gone : ViewStates.Visible;
            holder.woIdTv.Text = workOrder.DisplayId ?? string.Empty;

            holder.actionTv.Text = AppGlobal.Resources.GetString(workOrder.WorkOrderStatus);
            holder.actionDateTv.Text = workOrder.DispatchDate.ToString(AppGlobal.Resources.GetString("Local_Date_Format"));

            // string.Join treats null names as empty, so a first name alone gives "First ", which
            // trims to "First". Two null names give "", which hides byTv and shows the unassigned
            // caption.
            var assignee = string.Join(" ", new[] { workOrder.AssignedToFirstName, workOrder.AssignedToLastName }).Trim();
            holder.byTv.Visibility = assignee.Length == 0 ? ViewStates.Gone : ViewStates.Visible;
            holder.byTv.Text = AppGlobal.Resources.GetString("widAssignedTo");
            holder.actionAssigneeTv.Text = assignee.Length == 0 ? AppGlobal.Resources.GetString("UNASSIGNED") : assignee;

            holder.woTaskTv.Visibility = workOrder.Tasks == null || workOrder.Tasks.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
            holder.woTaskTv.Text = TaskText(workOrder.Tasks);

            return convertView;
        }

        /// <summary>
        /// Null gives an empty string. Otherwise there is one line per task, numbered from 1, with
        /// the caption joined straight to the number: two tasks give caption+"1: "+description and
        /// caption+"2: "+description, separated by a newline.
        /// </summary>
        private static string TaskText(IList<WorkOrderTask> tasks)
        {
            if (tasks == null)
                return string.Empty;

            var lines = new List<string>();
            for (int i = 0; i < tasks.Count; i++)
                lines.Add(AppGlobal.Resources.GetString("Task") + (i + 1) + ": " + tasks[i].Description);
            return string.Join("\n", lines);
        }
    }
}
