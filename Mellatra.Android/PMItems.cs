/*
 * Activity that lists the scheduled items of one PM work order. OnCreate sets up the header and
 * the empty-list view, then GetData loads the work order by WorkOrderID. Its callback stores the
 * order and builds an ItemsPMAdapter from it, so the list is only created once the order has
 * loaded.
 */
using System.Runtime;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Core;
using Android.Graphics;
using Android.Content.PM;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android
{
    [Activity(Label = "PMItems", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class PMItems : PMMenu
    {
        private ListView list;
        private PmScheduledItem pmItem;
        private RadioButton failBtn;
        private RadioButton passBtn;
        private LinearLayout rootView;
        private WorkOrderPm pm;
        

        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate, so PMMenu knows this screen is Items.
            type = MenuType.Items;
            contentLayout = Resource.Layout.PMItems;
            base.OnCreate(bundle);
            SetHeaderTitle(AppGlobal.Resources.GetString("Items", new string[] { }).ToUpper());
            SetHeaderBackgroundColor(Resource.Color.dark_blue);
            // 8 is the id of the Items entry in PMMenu.LoadMenuContent.
            SetDefaultMenuItem(8);

            ImageView imgViewHeader = (ImageView)FindViewById(Resource.Id.view1);
            imgViewHeader.SetBackgroundColor(this.Resources.GetColor(Resource.Color.header_message_grey));

            ImageView imgView = (ImageView)FindViewById(Resource.Id.singleheaderline);
            imgView.SetBackgroundColor(this.Resources.GetColor(Resource.Color.PM_light_blue));

            TextView headerTitle = FindViewById<TextView>(Resource.Id.headerLabel);
            headerTitle.Text = AppGlobal.Resources.GetString("items_header", new string[] { });

            list = FindViewById<ListView>(Resource.Id.itemList);
            rootView = FindViewById<LinearLayout>(Resource.Id.rootLayout);
            View noData = GlobalHelper.GetNoDataView(this, AppGlobal.Resources.GetString("no_items", new string[] { }));
            noData.FindViewById<TextView>(Resource.Id.noDataText).SetTextColor(global::Android.Graphics.Color.Black);
            list.EmptyView = noData;
            // The empty view is added to the layout so the ListView can show it when there are no
            // items.
            rootView.AddView(list.EmptyView);
            GetData();
        }

        protected override void OnResume()
        {
            // ScreenName is assigned before base.OnResume runs.
            ScreenName = "PM Items";
            base.OnResume();
            SetHeaderBackgroundColor(Resource.Color.dark_blue);
        }

        protected void GenerateList()
        {
            // The adapter receives the loaded work order, so this is only called from the GetData
            // callback after pm is set.
            ItemsPMAdapter customAdapter = new ItemsPMAdapter(this, WorkOrderID, pm);
            list.Adapter = customAdapter;
        }

        protected void GetData() {
            UiHelper.DataBindAsync(this, Data.PmWorkOrders.GetByID(base.WorkOrderID, new System.Threading.CancellationToken()),
                x =>
                {
                    this.pm = x;
                    GenerateList();
                });
        }
    }
}
