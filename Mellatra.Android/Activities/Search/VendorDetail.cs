/*
 * Activity showing one vendor's details, loaded by the ID in the "vendorId" intent extra. DataBind
 * fetches the vendor asynchronously, then fills the header and builds the general and after-hours
 * panels. It adds a COI contact panel only when the user's ShowVendorCoiSection flag is on. The
 * panels chain by fixed Ids, each placed below the previous one, so the optional COI panel comes
 * last and no other panel depends on it.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Mellatra.Core;
using Mellatra.Android.Activities.Controller;

namespace Mellatra.Android.Activities.Search
{
    #region Vendor Detail
    [Activity(Label = "VendorDetail", ScreenOrientation = ScreenOrientation.Portrait)]
    public class VendorDetail : AbstractDirectoryDetail
    {
        protected override string HeaderTitle
        {
            get { return AppGlobal.Resources.GetString("Vendors").ToUpper(); }
        }

        protected override string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_vendor_detail_warning"); }
        }

        protected override void DataBind()
        {
            // Defaults to 0 when the extra is missing.
            int id = Intent.GetIntExtra("vendorId", 0);

            // ... data binding is done asynchronously
            UiHelper.DataBindAsync(this, Mellatra.Core.Data.Vendors.GetByID(id), (vendor) =>
            {
                topTitle.Text = vendor.Name;
                // The subtitle shows the vendor type only when the COI flag is on; otherwise it is
                // set to empty text but stays in the layout.
                bottomTitle.Text = AppGlobal.User.ShowVendorCoiSection ? vendor.VendorTypeName : "";

                SetupGeneralInfoPanel(vendor);

                SetupAfterHoursPanel(vendor);

                // This is the same flag that controls the subtitle and the directory card's detail
                // line, so vendor type and COI data show or hide together.
                if (AppGlobal.User.ShowVendorCoiSection)
                {
                    SetupCOIInfoPanel(vendor);
                }
            });
        }

        private void SetupGeneralInfoPanel(Core.ViewModels.VendorView vendor)
        {
            // Both the phone and fax values are linkified.
            InfoPanel panelGeneralInfo = new InfoPanel(this)
            {
                ShowTopTitle = false,
                ShowBottomTitle = false,
                LayoutBelowResource = Resource.Id.screenTitle,
                Id = 100000,
                infoList = new List<System.Tuple<string, string, string, string>>()
                {
                    new System.Tuple<string,string,string,string>("PhoneLabel", AppGlobal.Resources.GetString("Phone"), // first info (textview)
                        "PhoneInfo", vendor.Phone),
                    new System.Tuple<string,string,string,string>("FaxLabel", AppGlobal.Resources.GetString("Fax"), // second info (textview)
                        "FaxInfo", vendor.Fax),
                },
                LinkifyIndex = new List<int>() { 0, 1 }
            };

            AddInfoPanel(panelGeneralInfo);
        }

        private void SetupAfterHoursPanel(Core.ViewModels.VendorView vendor)
        {
            // Placed below panel 100000 with Id 100001; the phone and after-hours address are
            // linkified, the name is not.
            InfoPanel panelEmergency = new InfoPanel(this)
            {
                TopTitle = AppGlobal.Resources.GetString("After_Hours_Contact"),
                TopTitleContentDescription = "AfterHoursContactLabel",
                ShowBottomTitle = false,
                LayoutBelowResource = 100000,
                Id = 100001,
                infoList = new List<System.Tuple<string, string, string, string>>()
                {
                    new System.Tuple<string,string,string,string>("NameLabel", AppGlobal.Resources.GetString("Name"), // first info (textview)
                        "NameInfo", vendor.AfterName),
                    new System.Tuple<string,string,string,string>("PhoneLabel", AppGlobal.Resources.GetString("Phone"), // second info (textview)
                        "PhoneInfo", vendor.AfterPhone),
                    new System.Tuple<string,string,string,string>("EmailLabel", AppGlobal.Resources.GetString("Email"),
                        "EmailInfo", vendor.AfterDeviceAddress),
                },
                LinkifyIndex = new List<int>() { 1, 2 }
            };

            AddInfoPanel(panelEmergency);
        }

        private void SetupCOIInfoPanel(Core.ViewModels.VendorView vendor)
        {
            // Last in the chain (Id 100002, placed below 100001); the phone and email are
            // linkified, and the name stays plain.
            InfoPanel panelEmergency = new InfoPanel(this)
            {
                TopTitle = AppGlobal.Resources.GetString("coi_contact"),
                TopTitleContentDescription = "COIContactInfoLabel",
                ShowBottomTitle = false,
                LayoutBelowResource = 100001,
                Id = 100002,
                infoList = new List<System.Tuple<string, string, string, string>>()
                {
                    new System.Tuple<string,string,string,string>("CoiNameLabel", AppGlobal.Resources.GetString("Name"), // first info (textview)
                        "CoiNameInfo", vendor.COIContactName),
                    new System.Tuple<string,string,string,string>("CoiPhoneLabel", AppGlobal.Resources.GetString("Phone"), // second info (textview)
                        "CoiPhoneInfo", vendor.COIContactPhone),
                    new System.Tuple<string,string,string,string>("CoiEmailLabel", AppGlobal.Resources.GetString("Email"),
                        "CoiEmailInfo", vendor.COIContactEmail),
                },
                LinkifyIndex = new List<int>() { 1, 2 }
            };

            AddInfoPanel(panelEmergency);
        }
    }
    #endregion
}
