/*
 * Pairs an integer Total with a Data array of reference-type items.
 */
namespace Mellatra.Employees.Api.Client.v2Models
{
    public class QueryResult<T> where T : class
    {
        public int Total { get; set; }
        public T[] Data { get; set; }
    }
}
