/*
 * Shows an array of CustomFields as list rows. Each row displays one field's label and data in two
 * text views, inflated from CustomFieldsCellLayout.
 */
using Android.Widget;
using Mellatra.Employees.Api.Models;
using Activity = Android.App.Activity;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace Mellatra.Android
{
	public class CustomFieldsAdapter : BaseAdapter<CustomFields> {
		CustomFields[] items;
		Activity context;
		public CustomFieldsAdapter(Activity context, CustomFields[] items) {
			this.context = context;
			this.items = items;
		}
		/// <summary>
		/// Item ids are the row positions. The array is fixed at construction, so a position always
		/// names the same field.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}
		public override CustomFields this[int position] 
		{  
			get { return items[position]; }
		}
		public override int Count 
		{
			get { return items.Length; }
		}
		/// <summary>
		/// Reuses the recycled convertView when the list passes one, and inflates a new row only
		/// when it is null. Rows are made non-clickable and non-focusable, so they only display
		/// data.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent) {
			var item = items[position];

			View view = convertView;
			if (view == null) view = context.LayoutInflater.Inflate(Resource.Layout.CustomFieldsCellLayout, null);
			view.Clickable = false;
			view.Focusable = false;
			view.FindViewById<TextView>(Resource.Id.labelField).Text = item.Label;
            view.FindViewById<TextView>(Resource.Id.valueField).Text = item.Data;

			return view;
		}
	}
}
