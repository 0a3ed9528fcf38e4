/*
 * Adds a history view to the PM detail screen. LoadHistoryView hides the usual PM views and shows
 * a list of work order history entries in their place. OnCreate captures the layout two levels
 * above pm_views as the root that the history layout is later added to. ReloadHistoryList then
 * binds the list asynchronously from the work order's history.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Mellatra.Android.Activities.Model;
using Mellatra.Android.Activities.TR.Adapters;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Android.Views;
using Android.Graphics;
using Android.Runtime;

namespace Mellatra.Android.Activities.PM
{
    /// <summary>
    /// Pms the history.
    /// </summary>
    [Activity(Label = "PMHistory", ScreenOrientation = ScreenOrientation.Portrait,  ConfigurationChanges = ConfigChanges.KeyboardHidden| ConfigChanges.Orientation)]
    public class PMHistory : PMDetail
    {
        /// <summary>
        /// The list view.
        /// </summary>
        private ListView listView;
        
        /// <summary>
        /// The adapter.
        /// </summary>
        private HistoryAdapter adapter;
        /// <summary>
        /// The Root view
        /// </summary>
        protected LinearLayout rootView;
        /// <summary>
        /// The history layout view
        /// </summary>
        protected LinearLayout historyView;

        /// <summary>
        /// On create override method
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            rootView = (LinearLayout)((View)pm_views.Parent).Parent;
        }

        /// <summary>
        /// On resume override method
        /// </summary>
        protected override void OnResume()
        {
            // ScreenName is set before base.OnResume so that call already sees it; type is set
            // only afterwards.
            ScreenName = "PM History";
            base.OnResume();
            type = MenuType.History;
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Loads the history view.
        /// </summary>
        protected override void LoadHistoryView()
        {
            SetupViews(3, MenuType.History, AppGlobal.Resources.GetString("History").ToUpper(), PMDetailType.History);
            ((View)pm_views.Parent).Visibility = ViewStates.Gone;
            // The layout is inflated with no parent and then added to rootView, so it becomes a
            // sibling of the hidden pm_views container rather than a child of it.
            historyView = this.LayoutInflater.Inflate(Resource.Layout.HistoryView, null) as LinearLayout;
            rootView.AddView(historyView);
            listView = FindViewById<ListView>(Resource.Id.listView);
            adapter = new HistoryAdapter(this);

            listView.Adapter = adapter;
            FindViewById<TextView>(Resource.Id.noHistory).Text = AppGlobal.Resources.GetString("No_History");
            ReloadHistoryList();
        }
        
        protected override void ReloadHistoryList()
        {
            UiHelper.DataBindAsync(this, WoHistories.GetByWorkOrder(this.WorkOrderID), x =>
            {
                this.adapter.DataBind(x);
                // The empty view is attached only after the first load completes, and it stays
                // attached for later reloads.
                if (listView.EmptyView == null)
                {
                    listView.EmptyView = base.FindViewById(Resource.Id.noHistory);
                }
            });
        }

    }
}
