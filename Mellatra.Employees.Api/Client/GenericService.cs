/*
 * Typed base for route services. It fixes TResult, so Get returns a QueryResult of that type by
 * forwarding the optional query and action to the base generic Get.
 */
using Newtonsoft.Json;
using Mellatra.Employees.Api.Models;
using Serilog;
using Serilog.Context;
using SerilogTimings.Extensions;


namespace Mellatra.Employees.Api.Client
{
    public class GenericService<TResult> : AbstractService where TResult : class
    {
        public GenericService(string route) : base(route)
        { }

        public QueryResult<TResult> Get(Query query = null, string action = null)
        {
            return base.Get<TResult>(query, action);
        }
    }
}
