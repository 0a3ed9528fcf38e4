/*
 * Activity listing the vendors that match a directory search, built on AbstractDirectoryList.
 * DataBind scopes the shared search arguments to the given property and runs the vendor search.
 * Tapping a card opens VendorDetail with that card's record ID.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;
using System;
using System.Threading.Tasks;

namespace Mellatra.Android.Activities.Search
{
    #region Vendor Directory List
    [Activity(Label = "VendorDirectoryList", ScreenOrientation = ScreenOrientation.Portrait)]
    public class VendorDirectoryList : AbstractDirectoryList<Vendor>
    {
        protected override void OnResume()
        {
            ScreenName = "Search Vendor";

            base.OnResume();
        }

        protected override string HeaderTitle
        {
            get { return AppGlobal.Resources.GetString("Vendors"); }
        }

        protected override string EmptyListString
        {
            get { return AppGlobal.Resources.GetString("No_Vendors"); }
        }

        protected override SearchType SearchType
        {
            get { return SearchType.Directory_Vendors; }
        }

        protected override string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_vendor_search_warning"); }
        }

        protected override void OnItemSelectEvent(object sender, EventArgs eventArgs)
        {
            // The adapter set the card's Id to the vendor ID, which VendorDetail reads from
            // "vendorId".
            View listCardImpacted = (View)sender;
            Intent vendorActivity = new Intent(this, typeof(VendorDetail));
            vendorActivity.PutExtra("vendorId", listCardImpacted.Id);
            this.StartActivity(vendorActivity);
        }

        protected override Task<QueryResult<Vendor>> DataBind(int propertyId)
        {
            // Changes the shared searchArgs in place before passing it to the vendor search, so
            // later searches keep this property.
            searchArgs.PropertyID = propertyId;
            return Mellatra.Core.Data.Vendors.SearchVendor(searchArgs);
        }
    }
    #endregion
}
