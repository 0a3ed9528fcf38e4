/*
 * Looks up the eleven child views of one work-order list row once, in the constructor, and keeps
 * them in settable properties so callers can reach them without searching the row again.
 */
using Android.Widget;
using Android.Views;
using Java.Lang;

namespace Mellatra.Android.Activities.AssetTag
{
    /// <summary>
    /// Derives from Java.Lang.Object, so an instance can be handed to Android APIs that take a Java
    /// object, such as a view's tag.
    /// </summary>
    public class WoListItemViewHolder : Object
    {
        public TextView priorityTv { get; set; }
        public TextView titleTv { get; set; }
        public TextView frequencyTv { get; set; }
        public TextView assignedTo { get; set; }
        public TextView assignLabel { get; set; }
        public TextView dueDateTv { get; set; }
        public TextView dueDateLabelTv { get; set; }
        public TextView taskTv { get; set; }
        public TextView woID { get; set; }
        public TextView woIDSeparator { get; set; }
        public LinearLayout baseLayout { get; set; }
 
        /// <summary>
        /// FindViewById returns null for an id that is not in the given view's hierarchy, so a
        /// property stays null when the row has no such child.
        /// </summary>
        public WoListItemViewHolder(View view) 
        {
            this.priorityTv = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_priority);
            this.titleTv = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_title);
            this.frequencyTv = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_frequency);
            this.assignedTo = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_assigned_to);
            this.assignLabel = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_assigned_to_label);
            this.dueDateTv = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_due_date);
            this.dueDateLabelTv = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_due_date_label);
            this.taskTv = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_task);
            this.baseLayout = view.FindViewById<LinearLayout>(Resource.Id.asstag_workorder_list_item_base);
            this.woID = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_wo_id);
            this.woIDSeparator = view.FindViewById<TextView>(Resource.Id.asstag_workorder_list_item_separator);
        }
    }
}
