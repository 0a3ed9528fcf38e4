/*
 * Activity listing the tenants that match a directory search, built on AbstractDirectoryList.
 * DataBind scopes the shared search arguments to the given property and runs the tenant search.
 * Tapping a card opens TenantDetail for that card's record ID.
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
    #region Tenant Directory List
    [Activity(Label = "TenantDirectoryList", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TenantDirectoryList : AbstractDirectoryList<Tenant>
    {
        protected override void OnResume()
        {
            ScreenName = "Search Tenants";

            base.OnResume();
        }

        protected override string HeaderTitle
        {
            get { return AppGlobal.Resources.GetString("Tenants").ToUpper(); }
        }

        protected override string EmptyListString
        {
            get { return AppGlobal.Resources.GetString("No_Tenants"); }
        }

        protected override SearchType SearchType
        {
            get { return SearchType.Directory_Tenants; }
        }

        protected override string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_tenant_search_warning"); }
        }

        protected override void OnItemSelectEvent(object sender, EventArgs eventArgs)
        {
            // The card's Id holds the tenant ID set by the adapter; TenantDetail reads it from
            // "tenantId".
            View listCardImpacted = (View)sender;
            Intent tenantActivity = new Intent(this, typeof(TenantDetail));
            tenantActivity.PutExtra("tenantId", listCardImpacted.Id);
            this.StartActivity(tenantActivity);
        }

        protected override Task<QueryResult<Tenant>> DataBind(int propertyId)
        {
            // Writes the property into the shared searchArgs object itself, so the value stays on
            // it for later searches.
            searchArgs.PropertyID = propertyId;
            return Mellatra.Core.Data.Tenants.SearchTenant(searchArgs);
        }
    }
    #endregion
}
