/*
 * Caches the widgets of one work-order list row, found once in the constructor from the row view,
 * and fills them from either a WorkOrderTr or a WorkOrderPm. Both SetContextData overloads build
 * the title, priority badge, location line, an HTML date line and the attachment and assignment
 * icons. They differ in the title source, the badge colour, how the date line is chosen and
 * whether the impairment icon can show. Each call sets or hides every cached widget, so a reused
 * holder carries nothing over from the previous item.
 */
namespace Mellatra.Android.Activities.TR.Adapters
{
    using Mellatra.Core;
    using Mellatra.Employees.Api.Models;

    using Java.Lang;
    using global::Android.Views;

    internal class WoViewHolder : Object
    {
        private readonly global::Android.Widget.TextView workTitle;
        private readonly global::Android.Widget.TextView priorityLabel;
        private readonly global::Android.Widget.TextView propertyName;
        private readonly global::Android.Widget.TextView floorName;
        private readonly global::Android.Widget.TextView dateScheduledLabel;
        private readonly global::Android.Widget.ImageView attachImage;
        private readonly global::Android.Widget.ImageView assignImage;
        private readonly global::Android.Widget.ImageView impairmentImage;

        /// <summary>
        /// These label and format strings are read from resources once per holder, when the holder
        /// is constructed.
        /// </summary>
        private string DUE = AppGlobal.Resources.GetString("DUE");
        private string COMPLETED = AppGlobal.Resources.GetString("COMPLETED").ToUpper();
        /// <summary>
        /// In the format, {0} receives DisplayID and {1} receives the label inside a coloured font
        /// tag. The resource text is appended after them, so any {2} placeholder in it receives the
        /// date passed by SetContextData.
        /// </summary>
        private string DUE_DATE_FORMAT = string.Concat("{0} | <font color=#5DB7DF>{1} </font>", AppGlobal.Resources.GetString("WO_DUE_DATE_FORMAT"));
        private string COMPLETED_DATE_FORMAT = string.Concat("{0} | <font color=#5DB7DF>{1} </font>", AppGlobal.Resources.GetString("Wo_COMPLETED_DATE_FORMAT"));  

        public WoViewHolder(View item)
        {
            this.workTitle = item.FindViewById<global::Android.Widget.TextView>(Resource.Id.wo_description);
            this.priorityLabel = item.FindViewById<global::Android.Widget.TextView>(Resource.Id.priority_label);
            this.propertyName = item.FindViewById<global::Android.Widget.TextView>(Resource.Id.wo_account_name);
            this.floorName = item.FindViewById<global::Android.Widget.TextView>(Resource.Id.wo_floor_name);
            this.dateScheduledLabel = item.FindViewById<global::Android.Widget.TextView>(Resource.Id.wo_schedule_date);
            this.attachImage = item.FindViewById<global::Android.Widget.ImageView>(Resource.Id.attach_image);
            this.assignImage = item.FindViewById<global::Android.Widget.ImageView>(Resource.Id.assign_image);
            this.impairmentImage = item.FindViewById<global::Android.Widget.ImageView>(Resource.Id.impair_image);
        }

        public void SetContextData(WorkOrderTr data)
        {
            this.workTitle.Text = data.RequestTypeDescription;
            this.priorityLabel.Text = data.Priority.ToString();
            this.priorityLabel.SetBackgroundResource(Resource.Color.med_orange);
            this.propertyName.Text = data.PropertyName;
            // A null building becomes an empty string so that the appends below work. Example:
            // building "B1", floor "3", empty suite gives "B1 - 3"; a null building with floor "3"
            // gives " - 3".
            this.floorName.Text = data.BuildingName ?? "";

            if (!data.Floor.IsEmpty())
            {
                this.floorName.Text += " - " + data.Floor;
            }
            if (!data.Suite.IsEmpty())
            {
                this.floorName.Text += " - " + data.Suite;
            }

            // Only the Completed status picks the completion format, date and label. Every other
            // status shows the scheduled date with the due label.
            string dateFormat = data.Status == WorkOrderStatus.Completed ? COMPLETED_DATE_FORMAT : DUE_DATE_FORMAT;
            System.DateTime date = data.Status == WorkOrderStatus.Completed ? data.DateCompleted : data.DateScheduled;
            string label = data.Status == WorkOrderStatus.Completed ? COMPLETED : DUE;

            // Html.FromHtml turns the font tag into coloured text instead of showing it literally.
            this.dateScheduledLabel.TextFormatted = global::Android.Text.Html.FromHtml(string.Format(dateFormat, data.DisplayID, label, date));

            this.attachImage.Visibility = data.AttachmentCount > 0 ? ViewStates.Visible : ViewStates.Gone;

            // The icon is made visible first, so a reused row that was hidden for an unassigned
            // item reappears when it shows an assigned one.
            this.assignImage.Visibility = ViewStates.Visible;
            if (data.IsAssignedToPool)
            {
                this.assignImage.SetImageResource(Resource.Drawable.pool);
            }
            else if (data.EmployeeAssignedID > 0)
            {
                this.assignImage.SetImageResource(Resource.Drawable.user);
            }
            else
            {
                this.assignImage.Visibility = ViewStates.Gone;
            }

            // Rows of this type never show the impairment icon.
            this.impairmentImage.Visibility = ViewStates.Gone;
        }

        public void SetContextData(WorkOrderPm data)
        {
            this.workTitle.Text = data.Instructions;
            this.priorityLabel.Text = data.Priority.ToString();
            this.priorityLabel.SetBackgroundResource(Resource.Color.dull_blue);
            this.propertyName.Text = data.PropertyName;
            this.floorName.Text = data.BuildingName ?? "";

            if (!data.Floor.IsEmpty())
            {
                this.floorName.Text += " - " + data.Floor;
            }
            if (!data.Suite.IsEmpty())
            {
                this.floorName.Text += " - " + data.Suite;
            }

            // These rows always show DateScheduled with the DUE label, whatever their status, and
            // they do not use the cached format fields.
            this.dateScheduledLabel.TextFormatted = global::Android.Text.Html.FromHtml(string.Format("{0} | <font color=#5DB7DF>{1}</font> " + AppGlobal.Resources.GetString("Wo_COMPLETED_DATE_FORMAT"), data.DisplayID, this.DUE, data.DateScheduled));

            this.attachImage.Visibility = data.AttachmentCount > 0 ? ViewStates.Visible : ViewStates.Gone;

            this.assignImage.SetImageResource(Resource.Drawable.user);
            this.assignImage.Visibility = ViewStates.Visible;
            if (data.IsAssignedToPool)
            {
                this.assignImage.SetImageResource(Resource.Drawable.pool);
            }
            else if (data.EmployeeAssignedID > 0)
            {
                this.assignImage.SetImageResource(Resource.Drawable.user);
            }
            else
            {
                this.assignImage.Visibility = ViewStates.Gone;
            }

            // Only this overload can show the impairment icon, driven by IsImpairment.
            this.impairmentImage.Visibility = data.IsImpairment ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
