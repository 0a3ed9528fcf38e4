/*
 * Extends Query with tenant id and name filters.
 */
namespace Mellatra.Employees.Api.Models
{
    public class DirectorySearchArgs : Query
    {
        public int TenantID { get; set; }
        public string Name { get; set; }
        public string Module { get; set; }

        public override string ToQueryString()
        {
            var sb = new System.Text.StringBuilder(base.ToQueryString());

            if (TenantID > 0) sb.AppendFormat("&tenantid={0}", TenantID);
            // The name is escaped with Uri.EscapeDataString, so "A&B" becomes "A%26B"; an empty
            // name still appends "&name=".
            if (Name != null) sb.AppendFormat("&name={0}", System.Uri.EscapeDataString(Name));

            return sb.ToString();
        }
    }
}
