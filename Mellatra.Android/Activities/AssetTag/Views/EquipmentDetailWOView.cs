/*
 * Shows an equipment's work orders in a ListView from the host Activity's layout, with a
 * no-work-orders text shown when the list is empty. The host context must implement
 * IListenWoSelection, which receives the tapped work order. setAdapterToList may be called
 * repeatedly: the first call creates the adapter, and later calls swap its data and notify it.
 */
namespace Mellatra.Android.Activities.AssetTag.Views
{
    using Mellatra.Android.Activities.AssetTag.Adapters;
    using Mellatra.Core;
    using Mellatra.Employees.Api.Models;
    using global::Android.App;
    using global::Android.Content;
    using global::Android.Views;
    using global::Android.Widget;

    internal class EquipmentDetailWOView
    {
        private Context mContext;

        private ListView equipWoListView;

        private WoListAdapter woListAdapter;

        private TextView noItemText;

        private EquipmentWorkOrder[] mEquipmentWorkOrders;

        private IListenWoSelection listenWoSelection;

        public EquipmentDetailWOView(Context context)
        {
            this.mContext = context;
            this.listenWoSelection = (IListenWoSelection)this.mContext;
            this.initViews();

        }

        private void initViews()
        {
            equipWoListView = ((Activity)mContext).FindViewById<ListView>(Resource.Id.equipWoListView);
            noItemText = ((Activity)mContext).FindViewById<TextView>(Resource.Id.noItemText);
            noItemText.Text = AppGlobal.Resources.GetString("No_Work_Orders");
            // Taps before any data is set are ignored. e.Position indexes the stored array, so the
            // adapter must list items in array order.
            equipWoListView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) =>
            {
                if (mEquipmentWorkOrders != null)
                {
                    this.listenWoSelection.OnWoSelected(this.mEquipmentWorkOrders[e.Position]);
                }
            };
        }

        public void setAdapterToList(EquipmentWorkOrder[] equipmentWorkOrders)
        {
            this.mEquipmentWorkOrders = equipmentWorkOrders;

            // A null array throws NullReferenceException here; pass an empty array to show the
            // no-items text.
            if (equipmentWorkOrders.Length == 0)
            {
                noItemText.Visibility = ViewStates.Visible;
            }
            else
            {
                noItemText.Visibility = ViewStates.Gone;
            }

            // Reusing one adapter keeps a single instance across updates; NotifyDataSetChanged
            // makes the list redraw with the new array.
            if (woListAdapter == null)
            {
                this.woListAdapter = new WoListAdapter(this.mContext, equipmentWorkOrders);
            }
            else
            {
                this.woListAdapter.data = equipmentWorkOrders;
                this.woListAdapter.NotifyDataSetChanged();
            }

            this.equipWoListView.Adapter = this.woListAdapter;
        }
    }
}
