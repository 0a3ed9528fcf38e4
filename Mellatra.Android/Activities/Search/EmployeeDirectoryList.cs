/*
 * Activity listing the employees that match a directory search, built on AbstractDirectoryList
 * with the employee search type. DataBind builds a query by name and property for the current
 * page, sorted by name without regard to case. Tapping a card opens EmployeeDetail with that
 * card's record ID.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Mellatra.Core;
using Mellatra.Core.ViewModels.SearchViews;
using Mellatra.Employees.Api.Models;
using System;
using System.Threading.Tasks;


namespace Mellatra.Android.Activities.Search
{
    #region Employee Directory List
    [Activity(Label = "EmployeeDirectoryList", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EmployeeDirectoryList : AbstractDirectoryList<EmployeeDirectoryView>
    {
        protected override void OnResume()
        {
            // Set before the base call, so any use of ScreenName during base.OnResume sees this
            // value.
            ScreenName = "Search Employees";

            base.OnResume();
        }

        protected override string HeaderTitle
        {
            get { return AppGlobal.Resources.GetString("Employees").ToUpper(); }
        }

        protected override string OfflineErrorMsg
        {
            get { return AppGlobal.Resources.GetString("no_internet_employee_search_warning"); }
        }

        protected override string EmptyListString
        {
            get { return AppGlobal.Resources.GetString("No_Employees"); }
        }

        protected override SearchType SearchType
        {
            get { return SearchType.Directory_Employees; }
        }

        protected override void OnItemSelectEvent(object sender, EventArgs eventArgs)
        {
            // The adapter set this card's Id to the employee ID, which EmployeeDetail reads back
            // from "empId".
            View listCardImpacted = (View)sender;
            Intent empActivity = new Intent(this, typeof(EmployeeDetail));
            empActivity.PutExtra("empId", listCardImpacted.Id);
            this.StartActivity(empActivity);
        }

        protected override Task<QueryResult<EmployeeDirectoryView>> DataBind(int propertyId)
        {
            // Pages are one-based here, so a CurrentPage of 0 requests page 1. The query is built
            // fresh on each call and takes only Name from searchArgs; COLLATE NOCASE orders names
            // without regard to case.
            DirectorySearchView search = new DirectorySearchView()
            {
                MaxResults = MaxRecords,
                Page = CurrentPage + 1,
                Order = "Name COLLATE NOCASE ASC",
                PropertyID = propertyId,
                Name = searchArgs.Name
            };

            return Data.Employees.SearchDirectory(search);
        }
    }
    #endregion
}
