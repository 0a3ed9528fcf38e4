/*
 * Holds the nine TextViews of one work-order history row, looked up once from the row's view so an
 * adapter can reuse them on later binds instead of searching the view tree again. Deriving from
 * Java.Lang.Object lets an instance go where Android expects a Java object, such as a view tag.
 */
namespace Mellatra.Android.Activities.AssetTag.Adapters
{
    using global::Android.Views;
    using global::Android.Widget;

    public class WoHistoryListItemViewHolder : Java.Lang.Object
    {
        public TextView priorityTv { get; set; }

        public TextView titleTv { get; set; }

        public TextView frequencyTv { get; set; }

        public TextView woIdTv { get; set; }

        public TextView actionTv { get; set; }

        public TextView actionDateTv { get; set; }

        public TextView byTv { get; set; }

        public TextView actionAssigneeTv { get; set; }

        public TextView woTaskTv { get; set; }

        /// <summary>
        /// FindViewById searches only the given row view, so a row layout without one of these ids
        /// leaves that property null, and later writes to it throw.
        /// </summary>
        public WoHistoryListItemViewHolder(View view)
        {
            priorityTv = view.FindViewById<TextView>(Resource.Id.priorityTv);
            titleTv = view.FindViewById<TextView>(Resource.Id.titleTv);
            frequencyTv = view.FindViewById<TextView>(Resource.Id.frequencyTv);
            woIdTv = view.FindViewById<TextView>(Resource.Id.woIdTv);
            actionTv = view.FindViewById<TextView>(Resource.Id.actionTv);
            actionDateTv = view.FindViewById<TextView>(Resource.Id.actionDateTv);
            byTv = view.FindViewById<TextView>(Resource.Id.byTv);
            actionAssigneeTv = view.FindViewById<TextView>(Resource.Id.actionAssigneeTv);
            woTaskTv = view.FindViewById<TextView>(Resource.Id.woTaskTv);
        }
    }
}
