/*
 * Binds an array of equipment references to list rows, each showing its description as a tappable
 * link to its reference. GetView reuses a row only when its Tag carries an
 * EquipmentReferenceViewHolder. Otherwise it inflates a new row, stores a holder in the Tag and
 * attaches the click handler. That handler records the row's view Id and raises ItemSelectEvent.
 */
namespace Mellatra.Android.Activities.PM.Adapters
{
    using System;

    using global::Android.App;
    using global::Android.Content.PM;
    using global::Android.Media;
    using global::Android.OS;
    using global::Android.Views;
    using global::Android.Widget;
    using Mellatra.Core;
    using Mellatra.Employees.Api.Models;
    using global::Android.Text;

    public class EquipmentReferencesListAdapter : BaseAdapter<EquipmentReference>
    {
        private ScreenBase context;
        private EquipmentReference[] data;
        public event EventHandler ItemSelectEvent;
        public int SelectedItemID { private set; get; }
        public EquipmentReferencesListAdapter(ScreenBase activity, EquipmentReference[] data)
        {
            this.context = activity;
            this.data = data;
            
            
        }

        public override EquipmentReference this[int position]
        {
            get
            {
                return this.data[position];
            }
        }

        public override int Count
        {
            get
            {
                // A null array counts as an empty list rather than failing.
                if (data != null)
                    return data.Length;
                return 0;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
           
            EquipmentReferenceViewHolder holder;
            
            if (convertView != null && convertView.Tag != null)
            {
                holder = (EquipmentReferenceViewHolder)convertView.Tag;
            }
            else
            {
                convertView = context.LayoutInflater.Inflate(Resource.Layout.PMEquipmentReferenceView, parent, false);
                holder = new EquipmentReferenceViewHolder(convertView);
                convertView.Clickable = true;
                convertView.Focusable = false;
                // Detaching first keeps the handler attached only once on this view, even if this
                // branch has run for it before.
                convertView.Click -= this.OnItemSelected;
                convertView.Click += this.OnItemSelected;
                convertView.Tag = holder;
            }
                        
            // The trimmed reference becomes the href and the description becomes the link text, so
            // a reference with trailing spaces still yields a link without them.
            holder.Description.TextFormatted = global::Android.Text.Html.FromHtml("<a href=\"" + data[position].Reference.Trim() + "\">" + data[position].Description + "</a>");
			// LinkMovementMethod makes the link inside the TextView respond to taps.
			holder.Description.MovementMethod = global::Android.Text.Method.LinkMovementMethod.Instance;

            return convertView;
        }

		private void OnItemSelected(object sender, EventArgs e)
        {
            // SelectedItemID takes the clicked row view's Id, not the item's position in the
            // array.
            this.SelectedItemID = ((View)sender).Id;

            if (this.ItemSelectEvent != null) { this.ItemSelectEvent(sender, e); }
        }
    }
}
