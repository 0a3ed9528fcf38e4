/*
 * Binds an array of equipment work orders to list rows, keeping each row's view holder in the
 * view's Tag so it can be reused. For one item, GetView fills in the priority, title, frequency,
 * assignee, display id, due date and task list, and hands the assignee, id and task parts to
 * private helpers that set both text and visibility. A null array counts as an empty list.
 */
using Android.App;
using Android.Content;
using Mellatra.Core;
using Android.Widget;
using Mellatra.Employees.Api.Models;
using System;
using System.Linq;
using Android.Views;
using Android.Graphics.Drawables;

namespace Mellatra.Android.Activities.AssetTag
{
	public class WoListAdapter : BaseAdapter<EquipmentWorkOrder>
	{
	
		private Context context;
        /// <summary>
        /// Read on every call; the constructor keeps the caller's array reference instead of
        /// copying it.
        /// </summary>
        public EquipmentWorkOrder[] data;



        public WoListAdapter(Context context, EquipmentWorkOrder[] data)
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
			get { if (data != null) return data.Length; return 0; }
		}

		/// <summary>
		/// The row position serves as the item id.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}
       

        private int selectedPosition = -1;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            WoListItemViewHolder viewHolder;

            // A recycled view is reused only if it carries a holder; otherwise a new row is
            // inflated and its holder is stored in the Tag. Every field is written below, because
            // a recycled row still shows its previous item.
            if (convertView != null && convertView.Tag != null)
							
            {
                viewHolder = (WoListItemViewHolder)convertView.Tag;
            }
            else
            {
                // Inflating with attachToRoot false leaves it to the list to attach the row.
                convertView = ((Activity)context).LayoutInflater.Inflate(Resource.Layout.WoListItem, parent, false);
                viewHolder = new WoListItemViewHolder(convertView);
                convertView.Tag = viewHolder;
            }
            //set priority
            viewHolder.priorityTv.Text = data[position].Priority.ToString();

            //set title
            if (data[position].WorkOrderType == WorkOrderType.OnDemand)
            {
                // On-demand orders show a fixed localized title. Other orders show their own
                // title, or empty text so that a recycled row does not keep an old title.
                viewHolder.titleTv.Text = AppGlobal.Resources.GetString("OnDemand");
            }
            else if (!string.IsNullOrEmpty(data[position].WorkOrderTitle))
            {
                viewHolder.titleTv.Text = data[position].WorkOrderTitle.ToString();

            }
            else
            {
                viewHolder.titleTv.Text = "";
            }
            //set frequency
            if (data[position].WorkOrderType == WorkOrderType.OnDemand)
            {
                // On-demand orders have no frequency line; Gone also removes the space it takes
                // up.
                viewHolder.frequencyTv.Visibility = ViewStates.Gone;
            }
            else
            {
                viewHolder.frequencyTv.Visibility = ViewStates.Visible;
                viewHolder.frequencyTv.Text = AppGlobal.Resources.GetString(data[position].Frequency, data[position].Period);
            }

            //set assigned
            if (string.IsNullOrEmpty(data[position].AssignedToFirstName) && string.IsNullOrEmpty(data[position].AssignedToLastName))
            {
                // The row counts as unassigned only when both names are empty.
                setAssingedView(false, viewHolder);
            }
            else
            {
                setAssingedView(true, viewHolder, data[position]);
            }

            //set work order id
            if (data[position].WorkOrderType == WorkOrderType.Corrective || data[position].WorkOrderType == WorkOrderType.OnDemand)
            {
                // A display id is shown only for corrective and on-demand orders that have one.
                if (!string.IsNullOrEmpty(data[position].DisplayId))
                {
                    setWoIdView(true, viewHolder, data[position].DisplayId ?? "");
                }
                else
                {
                    setWoIdView(false, viewHolder);
                }
            }
            else
            {
                setWoIdView(false, viewHolder);
            }

            //set due date
            viewHolder.dueDateLabelTv.Text = AppGlobal.Resources.GetString("DUE");
            DateTime scheduledDate = data[position].ScheduleDate;
            // Only the date part of ScheduleDate is shown, formatted with the localized pattern
            // and preceded by a space so it sits apart from the DUE label.
            viewHolder.dueDateTv.Text = " " + scheduledDate.Date.ToString(AppGlobal.Resources.GetString("Local_Date_Format"));

            //set task
            setTaskView(viewHolder, data[position].Tasks);

            if (selectedPosition == position)
            {
                viewHolder.baseLayout.SetBackgroundResource(Resource.Drawable.BackgroundWhite);
            }
            else
            {
                viewHolder.baseLayout.SetBackgroundResource(Resource.Drawable.BackgroundWhite);
            }
            return convertView;

        }

        /// <summary>
        /// Joins all tasks into one text block, one line per task, numbered from 1. For example,
        /// two tasks of 90 and 15 minutes give lines ending in 1 and 30 minutes, then 0 and 15
        /// minutes, each written with the hr and mins strings. A null or empty list hides the view.
        /// </summary>
        private void setTaskView(WoListItemViewHolder holder, System.Collections.Generic.IList<WorkOrderTask> tasks)
        {
            if (tasks != null && (tasks.Count) > 0)
            {
                holder.taskTv.Visibility = ViewStates.Visible;
                string description = "";
                int sequence = 1;
                foreach (WorkOrderTask task in tasks)
                {
                    // A newline goes before every task except the first.
                    if (!string.IsNullOrEmpty(description))
                    {
                        description += "\n";
                    }
                    description += AppGlobal.Resources.GetString("Task") + sequence.ToString() + ": " + task.Description + " (" + ConvertTimeTakenString(task.MinutesEstimated) + ")";
                    sequence++;
            }
                holder.taskTv.Text = description;
            }
            else
            {
                holder.taskTv.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Callers must pass the work order when isAssigned is true. The names are joined with one
        /// space, and an empty name is skipped, so a first name alone shows without a trailing
        /// space. Unassigned rows lowercase the UNASSIGNED text and capitalise only its first
        /// character, which needs the string to be non-empty. Invisible keeps the name view's space
        /// in the row.
        /// </summary>
        private void setAssingedView(bool isAssigned, WoListItemViewHolder woListItemViewHolder, EquipmentWorkOrder equipmentWorkOrder = null)
        {
            if (isAssigned)
            {
                woListItemViewHolder.assignLabel.Text = AppGlobal.Resources.GetString("widAssignedTo") + " ";
                woListItemViewHolder.assignedTo.Visibility = ViewStates.Visible;

                string assignedTo = "";
                if (!string.IsNullOrEmpty(equipmentWorkOrder.AssignedToFirstName))
                {
                    assignedTo = assignedTo + equipmentWorkOrder.AssignedToFirstName;
                }
                if (!string.IsNullOrEmpty(equipmentWorkOrder.AssignedToLastName))
                {
                    if (!string.IsNullOrEmpty(assignedTo))
                    {
                        assignedTo = assignedTo + " ";
                    }
                    assignedTo = assignedTo + equipmentWorkOrder.AssignedToLastName;
                }
                woListItemViewHolder.assignedTo.Text = assignedTo;
            }
            else
            {
                string label = AppGlobal.Resources.GetString("UNASSIGNED").ToLower();
                woListItemViewHolder.assignLabel.Text = char.ToUpper(label[0]) + label.Substring(1);
                woListItemViewHolder.assignedTo.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// The id and its separator are always shown or hidden together.
        /// </summary>
        private void setWoIdView(bool doShow, WoListItemViewHolder woListItemViewHolder, string woId = "")
        {
            if (doShow)
            {
                woListItemViewHolder.woID.Text = woId;
                woListItemViewHolder.woID.Visibility = ViewStates.Visible;
                woListItemViewHolder.woIDSeparator.Visibility = ViewStates.Visible;
            }
            else
            {
                woListItemViewHolder.woID.Visibility = ViewStates.Gone;
                woListItemViewHolder.woIDSeparator.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Splits the minutes into whole hours and the remainder: 135 gives 2 and 15, and 45 gives
        /// 0 and 45. The hour part is printed even when it is zero.
        /// </summary>
        private string ConvertTimeTakenString(int TimeTakenInMin)
        {
            double minHour = Math.Floor(TimeTakenInMin / 60d);
            int minMinutes = TimeTakenInMin % 60;
            return minHour.ToString() + AppGlobal.Resources.GetString("hr") + " " + minMinutes.ToString() + AppGlobal.Resources.GetString("mins");
        }
    }
}
