/*
 * Search fields for the work order list: property, location, tenant, contact, request type and
 * phone criteria, plus an include-closed switch, added to the paging values inherited from
 * PagingView.
 */
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.ViewModels
{
    public class WoListSearchView : PagingView
    {
        public int PropertyID { get; set; }

        public string PropertyName { get; set; }

        public string BuildingName { get; set; }

        public string TenantName { get; set; }

        public string ContactName { get; set; }

        public string Floor { get; set; }

        public string Suite { get; set; }

        public string RequestTypeDescription { get; set; }

        public bool IncludeClosed { get; set; }

        public string TenantPhoneNumber { get; set; }

        public string ContactPhoneNumber { get; set; }
    }
}
