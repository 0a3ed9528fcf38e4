/*
 * Rebuilds the search menu on every resume from the user's rights. Each entry adds a localized
 * title and the activity type it opens in matching order, so a tapped row's position indexes
 * searchScreens directly. Employees always appears, while the work order search, tenants with
 * contacts, and vendors depend on the user's flags. The click handler is attached on resume and
 * removed on pause, so it stays subscribed once while the screen is shown.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Mellatra.Android.Activities.Search;
using Mellatra.Core;

namespace Mellatra.Android
{
    /// <summary>
    /// The search hub: the work order search and the employee, tenant, contact and vendor directories
    /// the user's rights allow. A tap on a row opens that search.
    /// </summary>
    [Activity(Label = "SearchList", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class SearchList : ScreenMenu
    {
        protected ListView searchList;

        /// <summary>
        /// Runs parallel to the adapter's titles; PopulateList clears and refills it.
        /// </summary>
        private readonly List<Type> searchScreens = new List<Type>();

        protected override void OnCreate(Bundle bundle)
        {
            contentLayout = Resource.Layout.screen_search;
            base.OnCreate(bundle);

            searchList = FindViewById<ListView>(Resource.Id.search_listView);
            SetDefaultMenuItem((int)SubmenuHelper.SUBMENU.SEARCH);
        }

        protected override void OnResume()
        {
            ScreenName = "Search";
            base.OnResume();

            SetHeaderBackgroundColor(Resource.Color.header_section);
            SetHeaderTitle(AppGlobal.Resources.GetString("Search").ToUpper());

            PopulateList();
            searchList.ItemClick += OnItemClick;
        }

        protected override void OnPause()
        {
            base.OnPause();
            searchList.ItemClick -= OnItemClick;
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            StartActivity(searchScreens[e.Position]);
        }

        private void PopulateList()
        {
            var titles = new List<string>();
            searchScreens.Clear();

            // Adding through one helper keeps titles and searchScreens the same length and order.
            Action<string, Type> add = (key, screen) =>
            {
                titles.Add(AppGlobal.Resources.GetString(key));
                searchScreens.Add(screen);
            };

            if (AppGlobal.User.ShowTrWorkOrderSearch)
            {
                add("SEARCH_TR", typeof(WorkOrderSearch));
            }

            add("Employees", typeof(EmployeeDirectoryList));

            if (AppGlobal.User.ShowTenantContactSearch)
            {
                add("Tenants", typeof(TenantDirectoryList));
                add("Contacts", typeof(ContactDirectoryList));
            }

            // For example, with only vendor search allowed the list is Employees then Vendors, and
            // a tap on position 1 opens VendorDirectoryList.
            if (AppGlobal.User.ShowVendorSearch)
            {
                add("Vendors", typeof(VendorDirectoryList));
            }

            searchList.Adapter = new ArrayAdapter<string>(this, Resource.Layout.search_item, Resource.Id.search_text, titles);
        }
    }
}
