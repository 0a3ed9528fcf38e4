/*
 * Binds an array of equipment items to rows that show the description and a building/floor/suite
 * address, highlighting the row tapped last. Rows are recycled through a holder kept in the view's
 * Tag. The click handler is attached once per inflated row and reads holder.position, which
 * GetView refreshes on every bind. A tap records the position, rebinds the visible rows and
 * reports the position to the activity, which must implement IListenEquipmentSelection.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Mellatra.Android.Activities.AssetTag.Views;
using Mellatra.Employees.Api.Models;
using Mellatra.Core;

namespace Mellatra.Android.Activities.AssetTag
{
	/// <summary>
	/// Holds a row's subviews. It derives from Java.Lang.Object so it can be stored in View.Tag.
	/// </summary>
	public class EquipmentsViewHolder : Java.Lang.Object
	{
		public TextView deviceId { get; set; }
		public TextView address { get; set; }

		public RelativeLayout baseLayout { get; set; }

		/// <summary>
		/// Rewritten on every bind, so a recycled row's click reports the item it currently shows.
		/// </summary>
		public int position { get; set; }

		public EquipmentsViewHolder(View view) {
			deviceId = view.FindViewById<TextView> (Resource.Id.layout_equipment_adapter_name);
			address = view.FindViewById<TextView> (Resource.Id.layout_equipment_adapter_address);
			baseLayout =  view.FindViewById<RelativeLayout>(Resource.Id.equipment_adapter_base_layout);
		}
	}

    public class EquipmentsListAdapter : BaseAdapter<Equipment> {
		private ScreenBase context;
		private Equipment[] data;
        /// <summary>
        /// -1 means no row is selected.
        /// </summary>
        private int selectedPosition = -1;

        IListenEquipmentSelection listenEquipmentSelection;
        public EquipmentsListAdapter (ScreenBase activity, Equipment [] data) {
            context = activity;
            this.data = data;

            // Throws InvalidCastException if the activity does not implement
            // IListenEquipmentSelection.
            listenEquipmentSelection = (IListenEquipmentSelection)activity;
		}

        public override Equipment this [int position] {
            get { return data[position]; }
        }

        public override int Count {
			get {
				// A null array yields zero rows instead of an exception.
				if(data != null)
				{
				return data.Length;
				}
				return 0;
			}
		}

        /// <summary>
        /// The position doubles as the item ID.
        /// </summary>
        public override long GetItemId (int position) {
		    return position;
		}

        public override View GetView (int position, View convertView, ViewGroup parent) {
            EquipmentsViewHolder holder;
			
            // A view is reused only when its Tag holds a holder; otherwise a new row is inflated.
            if (convertView != null && convertView.Tag != null)
            {
                holder = (EquipmentsViewHolder) convertView.Tag;

                if (selectedPosition == position) //if selectedPosition is the same as position, draw the holder's basic layout's drawable to draw the selector
                {
                    holder.baseLayout.SetBackgroundResource(Resource.Drawable.path_layout_rounded_bg);
                }
                else
                {
                    holder.baseLayout.SetBackgroundResource(Resource.Drawable.layout_item_bg_white_border);
                }

            }
            else
            {
                convertView = context.LayoutInflater.Inflate(Resource.Layout.layout_equipment_adapter, parent, false);
                holder = new EquipmentsViewHolder(convertView);
                convertView.Tag = holder;
                // Attached only when the row is created. It reads holder.position rather than the
                // position parameter because the handler outlives this bind.
                holder.baseLayout.Click += async delegate {
                    OnItemClicked(holder, holder.position);
                };
            }

            // Appending "" turns a null Description into an empty string.
            holder.deviceId.Text = data[position].Description + "";

			// Builds the address the same way as the detail screen's title. For example, "B1", "",
			// "3A" gives "B1 - 3A".
			string address = "";
			if (!string.IsNullOrEmpty (data[position].BuildingName)) {
				address = address + data[position].BuildingName;
			} 

			if (!string.IsNullOrEmpty (data[position].Floor)) {
				address = address + " - " + data[position].Floor;
			}

			if (!string.IsNullOrEmpty (data[position].Suite)) {
				address = address + " - " + data[position].Suite;
			}

			holder.address.Text = address;

            if (selectedPosition == position) {
                holder.baseLayout.SetBackgroundResource(Resource.Drawable.path_layout_rounded_bg);
            } else {
                holder.baseLayout.SetBackgroundResource(Resource.Drawable.layout_item_bg_white_border);
			}

			holder.position = position;
			return convertView;
		}

        void OnItemClicked(object sender, EventArgs e)
        {
            RelativeLayout view = (RelativeLayout)sender;
            view.Selected = true;
        }

        void OnItemClicked(EquipmentsViewHolder holder, int pos)
        {
            // NotifyDataSetChanged makes GetView run for the visible rows, which clears the
            // previous highlight before the listener hears the new position.
            selectedPosition = pos;
            if (selectedPosition == pos) //if selectedPosition is the same as position, draw the holder's basic layout's drawable to draw the selector
            {
                holder.baseLayout.SetBackgroundResource(Resource.Drawable.path_layout_rounded_bg);
            }
            else
            {
                holder.baseLayout.SetBackgroundResource(Resource.Drawable.layout_item_bg_white_border);
            }
            NotifyDataSetChanged();

            listenEquipmentSelection.equipmentSelected(pos);

        }
    }
}
