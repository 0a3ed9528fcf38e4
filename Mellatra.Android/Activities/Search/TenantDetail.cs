/*
 * Activity showing one tenant's details, loaded by the ID in the "tenantId" intent extra. DataBind
 * stores that ID in TenantID, fetches the tenant asynchronously, and fills the header and one info
 * panel with property, phone and notes. A side menu offers Details and Contacts. Choosing Contacts
 * closes this screen and opens the contact list for the stored tenant ID.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Mellatra.Android.Activities.Controller;
using Mellatra.Core;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using System;

namespace Mellatra.Android.Activities.Search
{
    #region Tenant Detail
    [Activity(Label = "TenantDetail", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TenantDetail : AbstractDirectoryDetail
    {
        /// <summary>
        /// Kept from the intent so OnSubmenuClick can pass it on; it is 0 if the extra is missing.
        /// </summary>
        private int TenantID;
        protected override string HeaderTitle
        {
            get { return AppGlobal.Resources.GetString("Tenant").ToUpper(); }
        }

        protected override string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_tenant_detail_warning"); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Marks the Details entry (id 2) as selected once the base class has created the
            // screen.
            SetDefaultMenuItem(2);
        }

        protected override List<MenuItem> LoadMenuContent()
        {
            // The first entry has no id and an imageId of 0 and serves as the INFORMATION heading;
            // ids 2 and 3 are the items that can be selected.
            return new List<MenuItem>() {
                new MenuItem() { imageId = 0, textId = 1, text = AppGlobal.Resources.GetString("INFORMATION").ToUpper() },
                new MenuItem() { id = 2, textId = 2, imageId = Resource.Drawable.icon_details, text = AppGlobal.Resources.GetString("Details"), },
                new MenuItem() { id = 3, textId = 3, imageId = Resource.Drawable.ic_card_status_group, text = AppGlobal.Resources.GetString("Contacts"), }
            };
        }

        public override void OnSubmenuClick(object sender, EventArgs e)
        {
            MenuItem submenu = (MenuItem)sender;
            // Only Contacts (id 3) acts; Details and any other entry are ignored. Finish runs
            // first, so this detail screen closes rather than staying beneath the contact list.
            if (submenu.id == 3)
            {
                this.Finish();
                Intent contactActivity = new Intent(this, typeof(ContactDirectoryList));
                contactActivity.PutExtra("tenantId", TenantID);
                this.StartActivity(contactActivity);
            }
        }

        protected override void DataBind()
        {
            TenantID = Intent.GetIntExtra("tenantId", 0);

            UiHelper.DataBindAsync(this, Mellatra.Core.Data.Tenants.GetByID(TenantID), (tenant) =>
            {
                topTitle.Text = tenant.Name;
                bottomTitle.Visibility = global::Android.Views.ViewStates.Gone;

                SetupFirstPanel(tenant);
            });
        }

        private void SetupFirstPanel(TenantView tenant)
        {
            // Only the phone value (index 1) is linkified; property and notes stay plain text.
            InfoPanel panelGeneralInfo = new InfoPanel(this)
            {
                ShowTopTitle = false,
                ShowBottomTitle = false,
                LayoutBelowResource = Resource.Id.screenTitle,
                Id = 100000,
                infoList = new List<System.Tuple<string, string, string, string>>()
                {
                    new System.Tuple<string,string,string,string>("PropertyLabel", AppGlobal.Resources.GetString("Property"), // first info (textview)
                        "PropertyInfo", tenant.PropertyName),
                    new System.Tuple<string,string,string,string>("PhoneLabel", AppGlobal.Resources.GetString("Phone"), // second info (textview)
                        "PhoneInfo", tenant.Phone),
                    new System.Tuple<string,string,string,string>("NotesLabel", AppGlobal.Resources.GetString("Notes"),
                        "NotesInfo", tenant.Notes),
                },
                LinkifyIndex = new List<int>() { 1 }
            };

            AddInfoPanel(panelGeneralInfo);
        }
    }
    #endregion
}
