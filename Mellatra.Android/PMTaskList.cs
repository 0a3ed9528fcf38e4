/*
 * Lists the tasks of the current work order and opens PMTaskDetail for a tapped task. OnCreate
 * sets up the list and its empty view. GetData loads the work order into pm and then calls
 * GenerateList, which attaches a TaskAdapter for WorkOrderID. Row taps and clock taps both start
 * PMTaskDetail with a view's ID as TaskID. Clock taps are ignored until the work order loads, and
 * while it is assigned to a pool.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Mellatra.Android.Activities.PM;
using Newtonsoft.Json;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using Android.Views;
using Mellatra.Core.ViewModels;
using static Mellatra.Core.Extensions;
using Mellatra.Android.Activities.Model;
using static Mellatra.Core.Data;
using Android.Graphics;
using System.Text;
using Java.Util;

namespace Mellatra.Android
{
	[Activity(Label = "PMTaskList", ScreenOrientation = ScreenOrientation.Portrait,LaunchMode=LaunchMode.SingleTask)]
	public class PMTaskList : PMMenu
	{
		private int pmID;
		private ListView list;
		WorkOrderPm pm;
		protected override void OnCreate(Bundle bundle)
		{
			this.type = MenuType.Tasks;
			this.contentLayout = Resource.Layout.Todolist;
			base.OnCreate(bundle);
			SetHeaderTitle(AppGlobal.Resources.GetString("Tasks").ToUpper());
			SetHeaderBackgroundColor(Resource.Color.divider, null);
			SetDefaultMenuItem(6);
			this.list = base.FindViewById<ListView>(2131230774);
			LinearLayout linearLayout = FindViewById<LinearLayout>(Resource.Id.taskViewLayout);
			View noDataView = GlobalHelper.GetNoDataView(this, AppGlobal.Resources.GetString("no_tasks"));
			noDataView.FindViewById<TextView>(Resource.Id.message).SetTextColor(Color.Black);
			list.EmptyView = noDataView;
			// The empty view is added to the layout because ListView only toggles an EmptyView
			// that is part of the view hierarchy.
			linearLayout.AddView(list.EmptyView);
			this.GetData();
		}
		protected override void OnResume()
		{
			this.ScreenName = "PM Tasks";
			base.OnResume();
			SetHeaderBackgroundColor(Resource.Color.divider, null);
			// Refreshes the existing adapter on each return to the screen. Before the first load
			// finishes there is no adapter, so nothing happens.
			if (this.list.Adapter != null)
			{
				((TaskAdapter)this.list.Adapter).Refresh(true);
			}
		}

		protected void GenerateList()
		{
			// Unhooks the previous adapter's events first, so a repeated load leaves no handlers
			// on a detached adapter.
			ClearData();
			TaskAdapter taskAdapter = new TaskAdapter(this, WorkOrderID, 0, null);
			taskAdapter.ItemSelectEvent += OnListItemClick;
			taskAdapter.ClockSelectEvent += OnClockClick;
			this.list.Adapter = taskAdapter;
		}

		protected void GetData()
		{
			
			Mellatra.Android.UiHelper.DataBindAsync<WorkOrderPm>(this, PmWorkOrders.GetByID(this.WorkOrderID), delegate(WorkOrderPm x)
			{
				this.pm = x;
				GenerateList();
				}, true, null);
			
		}

		protected override void OnDestroy()
		{
			// Unhooks the adapter's events before the adapter and the list are disposed.
			ClearData();
			if (this.list != null)
			{
				if (this.list.Adapter != null)
				{
					this.list.Adapter.Dispose();
				}
				this.list.Dispose();
			}
			base.OnDestroy();
		}

		protected void ClearData()
		{
			if (this.list != null && this.list.Adapter != null)
			{
				TaskAdapter taskAdapter = (TaskAdapter)this.list.Adapter;
				taskAdapter.ItemSelectEvent -= OnListItemClick;
				taskAdapter.ClockSelectEvent -= OnClockClick;
				this.list.Adapter = null;
			}
		}
		protected void OnListItemClick(object sender, EventArgs eventArgs)
		{
			View view = (View)sender;
			Intent intent = new Intent(this, typeof(PMTaskDetail));
			// The row view's ID is sent as TaskID, alongside the work order ID as woId.
			intent.PutExtra("TaskID", view.Id);
			intent.PutExtra("woId", this.WorkOrderID);
			this.StartActivity(intent);
		}
		protected void OnClockClick(object sender, EventArgs e)
		{
			if (pm == null || pm.IsAssignedToPool)
				return;
			// The clicked icon's parent supplies the ID sent as TaskID, as the row view does in
			// OnListItemClick.
			View view = (((sender as ImageView).Parent) as View);
			Intent intent = new Intent(this, typeof(PMTaskDetail));
			intent.PutExtra("TaskID", view.Id);
			intent.PutExtra("woId", this.WorkOrderID);
			this.StartActivity(intent);
		}
	}
}
