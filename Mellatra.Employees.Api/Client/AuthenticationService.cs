/*
 * Exchanges credentials for tokens at the connect/token action. Authenticate trades an
 * authorization code and its PKCE code_verifier for an AuthenticationResult, and TokenRefresh
 * trades a refresh token. Both pass an anonymous object and the client id and secret to
 * SendPostData.
 */
using Mellatra.Employees.Api.Models;
using Serilog;
using SerilogTimings.Extensions;

namespace Mellatra.Employees.Api.Client
{
    public class AuthenticationService: AbstractService
    {
        /// <summary>
        /// The route handed to the base is empty, so the actions below are named with no route
        /// segment of their own.
        /// </summary>
        public AuthenticationService() : base("")
        {

        }

        public AuthenticationResult Authenticate(SingleSignOnData data)
        {
            var acdetails = new    //ac - auth code
            {
                grant_type = "authorization_code",
                code_verifier = data.CodeVerifier,
                code = data.Code,
                redirect_uri = data.redirect_uri,
                scope = data.scope,
                client_id = data.client_id
            };
                        
            var result = SendPostData<AuthenticationResult>(GetUrl("connect/token"), "POST", acdetails, data.client_id, data.client_secret);
            return result;
        }

        public AuthenticationResult TokenRefresh(string refreshToken)
        {
            // The client id and secret come from a freshly constructed SingleSignOnData, so they
            // are whatever that constructor sets, not values kept from an earlier sign-in.
            var d = new SingleSignOnData();
            var acdetails = new
            {
                grant_type = "refresh_token",
                refresh_token = refreshToken
            };

            var result = SendPostData<AuthenticationResult>(GetUrl("connect/token"), "POST", acdetails, d.client_id, d.client_secret);
            return result;
        }
    }
}
