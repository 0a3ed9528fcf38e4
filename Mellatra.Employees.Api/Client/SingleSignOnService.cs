/*
 * Looks up SSO data for an email via the samltoken action. The email is URL-encoded for the query
 * string, so "a+b@c" is sent as "a%2Bb%40c".
 */
using System.Net;
using Mellatra.Employees.Api.Models;
using Serilog;
using SerilogTimings.Extensions;

namespace Mellatra.Employees.Api.Client
{
    public class SingleSignOnService : AbstractService
    {
        public SingleSignOnService() : base("users")
        {

        }

        public SingleSignOnData GetSamlToken(string email)
        {            
            var result = Get<SingleSignOnData>(GetUrl("samltoken?email="+WebUtility.UrlEncode(email)));            
            return result;
        }
    }
}
