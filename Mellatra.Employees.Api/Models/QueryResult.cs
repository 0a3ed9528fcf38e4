/*
 * A page of results with a total count; Results starts as an empty array.
 */
namespace Mellatra.Employees.Api.Models
{
    public class QueryResult<T> where T : class
    {
        public int Total { get; set; }
        public T[] Results { get; set; } = new T[0];
    }
}
