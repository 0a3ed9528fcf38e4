/*
 * Shows the overview home screen as a list built by OverviewListAdapter, and opens a different
 * screen when a row is tapped. The target is chosen by comparing the tapped row's name text with
 * localized strings. OnCreate sets the layout, finds the header and list views and marks the
 * overview submenu item. OnResume builds a fresh adapter each time and subscribes to its
 * ItemSelectEvent. OnPause unsubscribes from that same adapter, so the subscribe and unsubscribe
 * pair must stay matched.
 */
namespace Mellatra.Android.Activities.Overview
{
    using System;

    using Mellatra.Android.Activities.Base;
    using Mellatra.Android.Activities.Inspections.Overview;
    using Mellatra.Core;

    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.Views;
    using global::Android.Widget;
    using global::Android.OS;

    [Activity(Label = "My Activity", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class OverviewList : ScreenMenu
    {
        protected View header;
        protected ListView overviewList;

        protected override void OnCreate(Bundle bundle)
        {
            // Assigned before base.OnCreate, so the base screen already has this layout id when it
            // runs.
            contentLayout = Resource.Layout.screen_home;
            base.OnCreate(bundle);

            this.header = this.FindViewById<RelativeLayout>(Resource.Id.overview_header);
            this.overviewList = this.FindViewById<ListView>(Resource.Id.lstOverview);
            this.SetDefaultMenuItem((int)SubmenuHelper.SUBMENU.OVERVIEW);
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.SetHeaderBackgroundColor(Resource.Color.purple, null);

            this.SetHeaderTitle(AppGlobal.Resources.GetString("Overview").ToUpper());
            // The offline notice is shown again on every resume while the device has no
            // connection.
            if (!AppGlobal.IsOnline())
            {
                UiHelper.NotifyOffline(this, AppGlobal.Resources.GetString("No_internet_connection_Overview_disable"));
            }

            // The list must be populated first, because the cast below reads the adapter that
            // PopulateList has just assigned.
            this.PopulateList();
            ((OverviewListAdapter)this.overviewList.Adapter).ItemSelectEvent += this.OnItemSelectEvent;
        }

        protected override void OnPause()
        {
            base.OnPause();

            ((OverviewListAdapter)this.overviewList.Adapter).ItemSelectEvent -= this.OnItemSelectEvent;
        }

        protected override void OnNetworkStatusChange(object sender, NetworkStatusChangedEventArgs e)
        {
            base.OnNetworkStatusChange(sender, e);
            // Any network status change shows the offline notice here, whatever the new state in e
            // is.
            UiHelper.NotifyOffline(this, AppGlobal.Resources.GetString("No_internet_connection_Overview_disable"));
        }

        /// <summary>
        /// Routing depends on the row's visible name matching a localized resource string exactly,
        /// so renaming one of those strings changes where a tap goes. A row that matches none of
        /// them does nothing. The adapter must raise the event with the row view as sender, or the
        /// cast throws.
        /// </summary>
        private void OnItemSelectEvent(object sender, EventArgs eventArgs)
        {
            var view = (View)sender;

            if (view.FindViewById<TextView>(Resource.Id.overview_name).Text == AppGlobal.Resources.GetString("Tenant_Requests"))
            {
                Mellatra.Android.Overview.StartActivity(this, WorkType.Manager);
            }
            else if (view.FindViewById<TextView>(Resource.Id.overview_name).Text == AppGlobal.Resources.GetString("Emergency"))
            {
                // This static field is set before StartActivity, so it is already in place when
                // MainFrame starts.
                MainFrame.FrameFragment = MainFrameFragment.CommunicationList;
                StartActivity(typeof(MainFrame));
            }
            else if (view.FindViewById<TextView>(Resource.Id.overview_name).Text == AppGlobal.Resources.GetString("Property_Inspections"))
            {
                StartActivity(typeof(PendingRequiresCorrectionTask));
            }
        }

        private void PopulateList()
        {
            // A new adapter is built on every resume, so GenerateList must run before the adapter
            // is attached to the list.
            var adapter = new OverviewListAdapter(this);
            adapter.GenerateList();
            this.overviewList.Adapter = adapter;
        }
    }
}
