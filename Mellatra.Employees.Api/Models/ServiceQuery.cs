/*
 * A Query that adds request type, tenant, work order and free-text filters, each one appended only
 * when it is set.
 */
namespace Mellatra.Employees.Api.Models
{
    public class ServiceQuery : Query
    {
        public int RequestTypeID { get; set; }
        public int TenantID { get; set; }
        public int WorkOrderID { get; set; }
        public string SearchText { get; set; }

        public override string ToQueryString()
        {
            var sb = new System.Text.StringBuilder(base.ToQueryString());

            // The ID filters are added only above zero, so a value of 0 means no filter.
            if (RequestTypeID > 0) sb.AppendFormat("&requesttypeid={0}", RequestTypeID);
            if (TenantID > 0) sb.AppendFormat("&tenantid={0}", TenantID);
            if (WorkOrderID > 0) sb.AppendFormat("&workorderid={0}", WorkOrderID);
            // Blank or whitespace text is skipped; any other text is URI-escaped, so "pump room"
            // becomes searchtext=pump%20room.
            if (!string.IsNullOrWhiteSpace(SearchText)) sb.AppendFormat("&searchtext={0}", System.Uri.EscapeDataString(SearchText));

            return sb.ToString();
        }
    }
}
