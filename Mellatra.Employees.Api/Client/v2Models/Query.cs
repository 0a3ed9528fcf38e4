/*
 * Paging and sort settings; Sorts starts as an empty array, not null.
 */
namespace Mellatra.Employees.Api.Client.v2Models
{
    public class Query
    {
        public int MaxResults { get; set; }
        public int Page { get; set; }
        public int? StartRowIndex { get; set; }
        public string[] Sorts { get; set; } = new string[0];
    }
}
