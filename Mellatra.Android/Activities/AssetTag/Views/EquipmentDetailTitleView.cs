/*
 * Binds the equipment header: the name and address text views and a create button, all found in
 * the activity's layout. The context must be an Activity that implements IListenCreateClick, and
 * clicks on the create button are forwarded to it. The layout must already be set before
 * construction, because the views are looked up immediately.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Adapters;
using Mellatra.Android.Activities.TR.Adapters;
using Mellatra.Core;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.AssetTag.Views
{
    public class EquipmentDetailTitleView
    {
        private readonly Context mContext;
        private readonly IListenCreateClick listenCreateClick;

        private TextView EquipName;
        private TextView EquipAddress;
        private ImageButton createBtn;

        public EquipmentDetailTitleView(Context context)
        {
            mContext = context;
            // Throws InvalidCastException if the context doesn't implement IListenCreateClick.
            listenCreateClick = (IListenCreateClick)mContext;
            initViews();
        }


        private void initViews()
        {
            EquipName = ((Activity)mContext).FindViewById<TextView>(Resource.Id.equip_name);
            EquipAddress = ((Activity)mContext).FindViewById<TextView>(Resource.Id.equip_address);
            createBtn = ((Activity)mContext).FindViewById<ImageButton>(Resource.Id.createBtn);
            createBtn.Click += OnCreateClicked;
        }

        private void OnCreateClicked(object sender, System.EventArgs e)
        {
            listenCreateClick.OnCreateClicked();
        }

        public void SetEquipName(string name)
        {
            EquipName.Text = name;
        }

        public void SetEquipAddress(string address)
        {
            EquipAddress.Text = address;
        }



        /// <summary>
        /// A disabled button raises no Click events, so OnCreateClicked isn't reached while
        /// creation is turned off.
        /// </summary>
        public void enableWOCreation(bool enable)
        {
            if (enable)
            {
                createBtn.Enabled = true;
            }
            else
            {
                createBtn.Enabled = false;
            }

        }
        /// <summary>
        /// Returns false only when all three views are null.
        /// </summary>
        bool isViewsAvailable()
        {
            if (EquipName == null && EquipAddress == null && createBtn == null)
            {
                return false;
            }

            return true;
        }
    }
}
