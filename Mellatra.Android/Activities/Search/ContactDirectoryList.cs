/*
 * Specializes the directory list for contacts, either across all properties or scoped to one
 * tenant when a tenant ID arrives in the intent. In tenant mode it hides the property filter,
 * shows a three-item menu and routes the details item back to the tenant screen. Its DataBind adds
 * property and tenant filters to the shared search arguments, and a row tap opens ContactDetail.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Mellatra.Core;
using static Mellatra.Core.Data;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.Search
{
    [Activity(Label = "ContactDirectoryList", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ContactDirectoryList : AbstractDirectoryList<Contact>
    {
        /// <summary>
        /// Zero when the intent has no "tenantId" extra, which selects the unscoped search; any
        /// positive value turns on tenant mode.
        /// </summary>
        private int TenantId;

        protected override string HeaderTitle
        {
            get { return AppGlobal.Resources.GetString("Contacts").ToUpper(); }
        }

        protected override string EmptyListString
        {
            get { return AppGlobal.Resources.GetString("No_Contacts"); }
        }

        protected override SearchType SearchType
        {
            get { return SearchType.Directory_Contacts; }
        }

        protected override string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_contact_search_warning"); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Read before base.OnCreate, so the overrides here that test it, such as
            // LoadMenuContent, already see the value if the base setup calls them.
            TenantId = Intent.GetIntExtra("tenantId", 0);

            base.OnCreate(bundle);

            // The filter layout is only found during base.OnCreate, so it can be hidden only after
            // that call; item 3 is the Contacts entry of the tenant menu.
            if (TenantId > 0)
            {
                SetDefaultMenuItem(3);
                pickerFilterLayout.Visibility = ViewStates.Gone;
            }
        }

        protected override void OnResume()
        {
            // Set before base.OnResume, so the base resume already has this screen name.
            ScreenName = "Search Contacts";
            base.OnResume();
        }

        //Different menu content given a tenant ID
        protected override List<MenuItem> LoadMenuContent()
        {
            // Tenant mode swaps the standard menu for an information header plus Details (id 2)
            // and Contacts (id 3).
            if (TenantId > 0)
            {
                return new List<MenuItem>(new[] {
                    new MenuItem { imageId = 0, textId = 1, text = AppGlobal.Resources.GetString("INFORMATION").ToUpper()},
                    new MenuItem {id=2, textId=2, imageId = Resource.Drawable.tenant_btn_off, text = AppGlobal.Resources.GetString("Details")},
                    new MenuItem {id=3, textId=3, imageId = Resource.Drawable.directory_contact_list_btn_on, text = AppGlobal.Resources.GetString("Contacts")},
                });
            }
            else
            {
                return base.LoadMenuContent();
            }
        }

        //We do our own menu button handling here
        public override void OnSubmenuClick(object sender, EventArgs e)
        {
            //If TenantID above 0, don't use standard handling.
            if (TenantId > 0)
            {
                //Send back to the tenant details page when details is selected
                if (((MenuItem)sender).id == 2)
                {
                    // Closes this list before opening TenantDetail with the same tenant ID; in
                    // tenant mode, clicks on any item but id 2 do nothing.
                    Finish();
                    var intent = new Intent(this, typeof(TenantDetail));
                    intent.PutExtra("tenantId", TenantId);
                    StartActivity(intent);
                }
            }
            else
            {
                base.OnSubmenuClick(sender, e);
            }
        }

        protected override void OnItemSelectEvent(object sender, EventArgs eventArgs)
        {
            var searchView = (View)sender;

            var intent = new Intent(this, typeof(ContactDetail));

            // The tapped row view's Id is sent as the contact ID that ContactDetail reads with the
            // same key.
            intent.PutExtra("contactId", searchView.Id);

            StartActivity(intent);
        }

        protected override Task<QueryResult<Contact>> DataBind(int propertyId)
        {
            // Sets both filters on every query; TenantID 0 is sent as is when there is no tenant,
            // while paging and name come from the base class handlers.
            searchArgs.PropertyID = propertyId;
            searchArgs.TenantID = TenantId;
            return Contacts.SearchContact(searchArgs);
        }

    }
}
