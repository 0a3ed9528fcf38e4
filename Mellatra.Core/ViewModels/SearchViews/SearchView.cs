/*
 * Defines plain data shapes for directory searches. Four row types implement IListView, and each
 * carries an ID and Name plus one column of its own. DirectorySearchView holds the search
 * criteria, and its constructor sets default paging and ordering.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.ViewModels.SearchViews
{


    public class ContactDirectoryView : IListView
    {

        public int ID { get; set; }
        public string Name { get; set; }
        public string TenantName { get; set; }
    }

    public class DirectorySearchView
    {
        /// <summary>
        /// The defaults make a new search start at page 1 with 20 results, ordered by Name
        /// ascending, unless the caller overrides them.
        /// </summary>
        public DirectorySearchView()
        {
            this.Page = 1;
            this.MaxResults = 20;
            this.Order = "Name ASC";
        }
        public int PropertyID { get; set; }
        public int TenantID { get; set; }
        public string Name { get; set; }
        public string Module { get; set; }
        public int Page { get; set; }
        public int MaxResults { get; set; }
        public string Order
        {
            get;
            set;
        }
    }

    public class EmployeeDirectoryView : IListView
    {

        public int ID { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
    }

    public class TenantDirectoryView : IListView
    {

        public int ID { get; set; }
        public string Name { get; set; }
        public int PropertyCount { get; set; }
    }

    public class VendorDirectoryView : IListView
    {

        public int ID { get; set; }
        public string Name { get; set; }
        public string VendorTypeName { get; set; }
    }
}
