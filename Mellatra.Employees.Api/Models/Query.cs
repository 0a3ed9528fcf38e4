/*
 * Paging, ordering and a property filter for a query, turned into a URL query string by
 * ToQueryString. Subclasses append their own parameters after the base string.
 */
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Models
{
    public class Query
    {
        public int Skip { get; set; }
        public int Top { get; set; }
        public InlineCountType InlineCount { get; set; }
        public string[] OrderBy { get; set; }
        public int PropertyID { get; set; }

        /// <summary>
        /// Each parameter is added only when set, meaning above zero or non-empty. For example,
        /// Skip 20 and Top 10 with nothing else set give ?$skip=20&amp;$top=10, and nothing set
        /// gives just ?.
        /// </summary>
        public virtual string ToQueryString()
        {
            var parts = new List<string>();

            if (Skip > 0) parts.Add(string.Format("$skip={0}", Skip));
            if (Top > 0) parts.Add(string.Format("$top={0}", Top));
            // Only AllPages emits $inlinecount; any other InlineCount value adds nothing.
            if (InlineCount == InlineCountType.AllPages) parts.Add("$inlinecount=allpages");
            if (OrderBy != null && OrderBy.Length > 0) parts.Add(string.Format("$orderby={0}", string.Join(",", OrderBy)));
            if (PropertyID > 0) parts.Add(string.Format("propertyid={0}", PropertyID));

            // The leading ? is always present, so subclasses append their pairs with a leading &.
            return "?" + string.Join("&", parts);
        }
    }
}
