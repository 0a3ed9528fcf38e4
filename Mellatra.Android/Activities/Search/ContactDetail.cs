/*
 * Shows one contact's details: it reads the contact ID from the launching intent, loads the
 * contact asynchronously, and fills the two titles and two info panels. The general panel sits
 * below the title separator and the emergency contact panel sits below the general one. The base
 * detail screen provides the titles, the panel host and the point at which DataBind is called.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.OS;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Core.ViewModels;


namespace Mellatra.Android.Activities.Search
{
    [Activity(Label = "ContactDetail", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ContactDetail : AbstractDirectoryDetail
    {

        protected override string HeaderTitle
        {
            get { return AppGlobal.Resources.GetString("Contact"); }
        }

        protected override string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_contact_detail_warning"); }
        }


        protected override void DataBind()
        {
            // Defaults to 0 when the intent has no "contactId" extra; ContactDirectoryList puts
            // the tapped row's view Id under this key.
            int contactId = Intent.GetIntExtra("contactId", 0);

            // The callback runs with the loaded contact and fills the names first, then adds the
            // general panel before the emergency panel that is placed beneath it.
            UiHelper.DataBindAsync(this, Contacts.GetByID(contactId), x =>
            {
                topTitle.Text = x.Name;
                bottomTitle.Text = x.TenantName;
                SetupGeneralInfoPanel(x);
                SetupEmergencyInfoPanel(x);
                
            });
        }

        private void SetupGeneralInfoPanel(ContactView contact)
        {
            // Each tuple holds a tag string, the localized label, a second tag string and the
            // contact value, in that order. LinkifyIndex lists zero-based tuple positions, so 6
            // and 7 make the email and phone rows links. The Id 100000 is what the emergency panel
            // uses as its anchor.
            var generalInfoPanel = new Controller.InfoPanel(this)
            {
                ShowTopTitle = false,
                ShowBottomTitle = false,
                LayoutBelowResource = Resource.Id.search_detail_bottom_title_sep,
                Id = 100000,
                infoList = new List<Tuple<string, string, string, string>>()
                {
                    new Tuple<string,string,string,string>("PropertyLabel",AppGlobal.Resources.GetString("Property"),"PropertyInfo", contact.PropertyName),
                    new Tuple<string,string,string,string>("BuildingLabel",AppGlobal.Resources.GetString("BUILDING"),"BuildingInfo", contact.BuildingName),
                    new Tuple<string,string,string,string>("FloorSuiteLabel",AppGlobal.Resources.GetString("FLOOR"),"FloorSuiteInfo", contact.Floor ),
                    new Tuple<string,string,string,string>("PropertyLabel",AppGlobal.Resources.GetString("Suite"),"PropertyInfo", contact.Suite ),
                    new Tuple<string,string,string,string>("TitleLabel",AppGlobal.Resources.GetString("Title"),"TitleInfo", contact.Title),
                    new Tuple<string,string,string,string>("CodeLabel",AppGlobal.Resources.GetString("Code"),"CodeInfo", contact.ExternalCode),
                    new Tuple<string,string,string,string>("EmailLabel",AppGlobal.Resources.GetString("Email"),"EmailInfo", contact.Email),
                    new Tuple<string,string,string,string>("PhoneLabel",AppGlobal.Resources.GetString("Phone"),"PhoneInfo", contact.Phone)
                },
                LinkifyIndex = new List<int>() { 6, 7 }
            };

            // AddInfoPanel is the base screen's hook for putting the panel on screen.
            AddInfoPanel(generalInfoPanel);
        }

        private void SetupEmergencyInfoPanel(ContactView contact)
        {
            // LayoutBelowResource 100000 matches the general panel Id, so changing either number
            // breaks the stacking; indexes 0 to 3 make all four emergency entries links.
            var emergencyInfoPanel = new Controller.InfoPanel(this)
            {
                ShowTopTitle = true,
                TopTitle = AppGlobal.Resources.GetString("EMERGENCY_CONTACT_INFO"),
                TopTitleContentDescription = "EmergencyContactInfoLabel",
                ShowBottomTitle = false,
                LayoutBelowResource = 100000,
                Id = 100001,
                infoList = new List<Tuple<string, string, string, string>>()
                {
                    new Tuple<string,string,string,string>("EmergencyEmailLabel",AppGlobal.Resources.GetString("Email"),"EmergencyEmailInfo", contact.EmergencyEmail),
                    new Tuple<string,string,string,string>("EmergencyPhone1Label",AppGlobal.Resources.GetString("Phone_one"),"EmergencyPhone1Info", contact.EmergencyPhone1),
                    new Tuple<string,string,string,string>("EmergencyPhone2Label",AppGlobal.Resources.GetString("Phone_two"),"EmergencyPhone2Info", contact.EmergencyPhone2),
                    new Tuple<string,string,string,string>("EmergencySmsLabel",AppGlobal.Resources.GetString("SMS"),"EmergencySmsInfo", contact.EmergencySms)
                },
                LinkifyIndex = new List<int>() { 0, 1, 2, 3 }
            };
            AddInfoPanel(emergencyInfoPanel);
        }

        private string GetPropertyBuilding(ContactView contact)
        {
            return contact.PropertyName + (contact.BuildingName.Length > 0 ? SEPERATOR + contact.BuildingName : ""); 
        }

        private string GetFloorSuite(ContactView contact)
        {
            if (contact.Floor.Length <= 0) return "";
            return contact.Floor + (contact.Suite.Length > 0 ? SEPERATOR + contact.Suite : "");
        }
    }
}
