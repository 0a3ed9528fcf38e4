/*
 * Lists a work order's history entries through HistoryAdapter. OnCreate sets the layout, title,
 * adapter and empty-list text. DataBind fetches WoHistories for WorkOrderID asynchronously, hands
 * them to the adapter, and attaches the empty view after the first result.
 */
namespace Mellatra.Android.Activities.TR {
	using System.Collections.Generic;
	using Adapters;
	using Mellatra.Employees.Api.Models;
	using Mellatra.Android;
	using Mellatra.Core;
	using static Mellatra.Core.Data;
	using global::Android.App;
	using global::Android.OS;
	using global::Android.Widget;

	[Activity (
		Label = "TRDetail",
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation)]
	public class WoDetailHistoryActivity : AbstractTrWoActivity {

		// Declare our views being
		private ListView listView;
		private HistoryAdapter adapter;

		protected override void OnCreate (Bundle bundle)
		{
			this.contentLayout = Resource.Layout.WoDetailHistory;
			base.OnCreate (bundle);

			this.SetHeaderTitle(AppGlobal.Resources.GetString ("History").ToUpper());
			this.SetDefaultMenuItem(302);

			// Create your application here
			this.adapter = new HistoryAdapter(this);
			this.listView = FindViewById<ListView> (Resource.Id.trdetail_childlist);
			this.listView.Adapter = this.adapter;

			TextView emptyText = FindViewById<TextView>(Resource.Id.empty);
			emptyText.Text = AppGlobal.Resources.GetString("No_History");
		}

		protected override void OnResume()
		{
			this.ScreenName = "TR History";
			base.OnResume ();
		}

		protected override void DataBind() {
			base.DataBind ();
			this.DataBindAsync (WoHistories.GetByWorkOrder(this.WorkOrderID),
				(IEnumerable<WoHistory> x) => {
					this.adapter.DataBind(x);
					// The empty view is set only once data has arrived, so the "no history" text
					// does not flash while loading.
					if (this.listView.EmptyView == null) {
						this.listView.EmptyView = FindViewById (Resource.Id.empty);
					}
				}, true);
		}
			
		#region LoadViews

		protected override void LoadHistoryView () {}

		#endregion
	}
}
