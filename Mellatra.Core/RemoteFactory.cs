/*
 * Creates IApiService clients already wired to AppGlobal. Access denied signs the user out, and
 * the token-refresh and sync start/stop hooks are attached. The current user's credentials are
 * filled in. Create targets REMOTE_BASE_URL, and CreateNew targets SERVICE_BUS_BASE_URL or a given
 * base URL.
 */
using System;
using System.Threading.Tasks;
using Mellatra.Employees.Api.Client;

namespace Mellatra.Core
{
    public static class RemoteFactory
    {
        /// <summary>
        /// Built once as static delegates and shared by every client. Each one calls AppGlobal only
        /// when invoked, so it acts on whatever state exists then.
        /// </summary>
        private static readonly Action SignOut = () => AppGlobal.SignOut( SignOutReason.ServerInactivated );
        private static readonly Action StartDataSync = () => AppGlobal.StartSyncService();
        private static readonly Action StopDataSync = () => AppGlobal.StopSyncService();
        private static readonly Func<Task<string>> RefreshToken = () => AppGlobal.RefreshToken();

        public static T Create<T>() where T : class, IApiService, new()
        {
            var ret = new T
                {
                    RootUrl = Constants.REMOTE_BASE_URL,
                    OnAccessDenied = SignOut,
                    RefreshToken = RefreshToken,
                    StartDataSync = StartDataSync,
                    StopDataSync = StopDataSync
                };
            var u = AppGlobal.User;

            // A password takes precedence over an access token. The user name is sent as
            // Domain\UserName, for example domain "D" and user "U" give "D\U". With no user, or
            // neither credential, the client gets no credentials.
            if (u != null && !string.IsNullOrEmpty(u.Password))
            {
                ret.UserName = string.Format("{0}\\{1}", u.Domain, u.UserName);
                ret.Password = u.Password;
            }
            else if (u != null && !string.IsNullOrEmpty(u.AccessToken))
            {
                ret.UserName = string.Format("{0}\\{1}", u.Domain, u.UserName);
                ret.AccessToken = u.AccessToken;
            }
            return ret;
        }

        /// <summary>
        /// This is for cases when you need to call remote, but not the entire Constants.REMOTE_BASE_URL.
        /// The root url defaults to Constants.SERVICE_BUS_BASE_URL unless a base url is given.
        /// </summary>
        public static T CreateNew<T>(string baseUrl = null) where T : class,IApiService,new()
        {
            // Only null selects SERVICE_BUS_BASE_URL; an empty string is used as the root URL as
            // given.
            var b = baseUrl == null ? Constants.SERVICE_BUS_BASE_URL : baseUrl;
            var ret = new T
            {
                RootUrl = b,
                OnAccessDenied = SignOut,
                RefreshToken = RefreshToken,
                StartDataSync = StartDataSync,
                StopDataSync = StopDataSync
            };
            var u = AppGlobal.User;

            // Uses the same credential precedence as Create: the password first, then the access
            // token.
            if (u != null && !string.IsNullOrEmpty(u.Password))
            {
                ret.UserName = string.Format("{0}\\{1}", u.Domain, u.UserName);
                ret.Password = u.Password;
            }
            else if (u != null && !string.IsNullOrEmpty(u.AccessToken))
            {
                ret.UserName = string.Format("{0}\\{1}", u.Domain, u.UserName);
                ret.AccessToken = u.AccessToken;
            }
            return ret;
        }
    }
}
