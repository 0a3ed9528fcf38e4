/*
 * Mobile-session client on the mobile route. It covers login by user name as a JSON POST, and
 * login by fetching user settings with an existing access token. It also handles SSO lookup by
 * email, token refresh, per-property counts and sign-out. RefreshToken posts the same argument
 * type to the same login action as the first Login overload. SignOut runs a plain GET on a pool
 * thread and discards the response body.
 */
using System;
using Mellatra.Employees.Api.Models;
using Serilog;
using SerilogTimings.Extensions;
using System.Threading.Tasks;
namespace Mellatra.Employees.Api.Client
{
    public class MobileService : AbstractService
    {
        public MobileService() : base("mobile")
        {

        }

        public MobileLoginResult Login(MobileLoginWithUserNameArgs args)
        {
            var result = SendJsonData<MobileLoginResult>(GetUrl("login"), "POST", args);
            return result;
        }

        public MobileLoginResult Login(MobileLoginArgs args, string accessToken)
        {
            var result = Get<MobileLoginResult>(GetUrl("getUserSettings"),args,accessToken);
            return result;
        }

        public SingleSignOnData SingleSignOn(string email)
        {
            var emailData = new {
                email
            };
            // The email goes as a JSON body holding a single email property. The URL is built by
            // GetDumyUrl from the sso and email segments rather than by GetUrl.
            var result = SendJsonData<SingleSignOnData>(GetDumyUrl("sso","email"), "POST", emailData);
            return result;
        }

        public MobileLoginResult RefreshToken(MobileLoginWithUserNameArgs args)
        {
            var result = SendJsonData<MobileLoginResult>(GetUrl("login"), "POST", args);
            return result;
        }
        public Task<MobileCounts> GetCounts(int propertyID)
        {
            var url = GetUrl("counts", propertyID);
            // This is the local offset from UTC in minutes. For example, UTC+2 gives 120 and the
            // call becomes counts/id?utcOffset=120, while UTC-5 gives -300.
            double utcOffset = DateTimeOffset.Now.Offset.TotalMinutes;
            return GetAsync<MobileCounts>(url + $"?utcOffset={utcOffset}");
        }

        public Task SignOut()
        {
            return Task.Factory.StartNew(() => {
                var url = GetUrl("signout");
                using (var op = Log.BeginOperation("HTTP GET {Url}", url))
                {
                    using(var http = CreateWebClient())
                    {
                        http.DownloadString(url);
                        // Complete runs only if DownloadString did not throw; a failed GET comes
                        // back as a faulted task.
                        op.Complete();
                    }

                }

            });            
        }

    }
}
