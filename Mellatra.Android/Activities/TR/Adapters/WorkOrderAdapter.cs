/*
 * Feeds work orders into TrWoItem rows and turns row clicks into WorkOrderSelected events. Each
 * adapter is fixed to either TR or PM work orders. DataBind replaces the whole list and triggers a
 * redraw. GetView reuses recycled rows and sets up a WoViewHolder and click listener only the
 * first time a view is seen. Each row's view Id is set to its work order ID, so OnClick recovers
 * the work order directly from the clicked view.
 */
namespace Mellatra.Android.Activities.TR.Adapters
{
	using System;
	using System.Collections.Generic;
	using Mellatra.Employees.Api.Models;
	using Mellatra.Core;
	using Core.ViewModels;
	using global::Android.App;
	using global::Android.Views;
	using global::Android.Widget;

	public class WorkOrderAdapter : BaseAdapter<ISyncModel>, View.IOnClickListener {
		private readonly Activity activity;
		private readonly WoListType woListType;
		/// <summary>
		/// Stays null until DataBind is called, and Count reports 0 until then.
		/// </summary>
		private IList<ISyncModel> workOrders;

		public event EventHandler<WoSelectedEventArgs> WorkOrderSelected;

		public WorkOrderAdapter (Activity activity, WoListType woListType) {
			this.activity = activity;
			this.woListType = woListType;
		}

		public void DataBind (IList<ISyncModel> workOrders) {
			this.workOrders = workOrders;
			this.NotifyDataSetChanged ();
		}

		public override ISyncModel this [int position] {
			get { return this.workOrders [position]; }
		}

		public override int Count {
			get { return this.workOrders != null ? this.workOrders.Count : 0; }
		}

		/// <summary>
		/// Item ids and Java-side items are not provided; callers read rows through the typed
		/// indexer.
		/// </summary>
		public override long GetItemId (int position) {
			return 0;
		}

		public override Java.Lang.Object GetItem (int position) {
			return null;
		}

		public override View GetView (int position, View convertView, ViewGroup parent) {
			var wo = this.workOrders[position];

			View view = convertView ?? this.activity.LayoutInflater.Inflate (Resource.Layout.TrWoItem, parent, false);

			// set the id of the view
			view.Id = wo.ID;

			WoViewHolder viewHolder;

			// A non-null Tag marks a view that already has its holder and click listener, so
			// neither is attached twice.
			if (view.Tag != null) {
				viewHolder = (WoViewHolder)view.Tag;
			} else {
				viewHolder = new WoViewHolder (view);
				view.Tag = viewHolder;
				view.SetOnClickListener (this);
				view.Clickable = true;
				view.Focusable = false;
				view.FocusableInTouchMode = false;
			}

			// The cast follows woListType, so every item in the list must be of the matching work
			// order type.
			if (this.woListType == WoListType.PM) {
				viewHolder.SetContextData ((WorkOrderPm)wo);
			} else {
				viewHolder.SetContextData ((WorkOrderTr)wo);
			}

			return view;
		}

		/// <summary>
		/// Clicks are ignored when no handler is subscribed.
		/// </summary>
		public void OnClick (View v) {
			if (WorkOrderSelected == null) {
				return;
			}

			// get the id of the view
			this.WorkOrderSelected(v, new WoSelectedEventArgs(v.Id, this.woListType));
		}

	}

	public class WoSelectedEventArgs : EventArgs
	{
		public int WorkOrderID { get; private set; }
		public WoListType WoListType { get; private set; }

		public WoSelectedEventArgs(int workOrderID, WoListType woListType)
		{
			WorkOrderID = workOrderID;
			WoListType = woListType;
		}

	}
}
