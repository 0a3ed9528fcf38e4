// Stands in for the remote Employees API server: login, settings refresh, sign-out, SSO and the token endpoint.
using System;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;
using Microsoft.AspNetCore.Http;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	public static class LoginRoutes
	{
		/// <summary>Scope and redirect the SSO data names (the app's deep link).</summary>
		private const string SCOPE = "openid profile employeeapi offline_access";
		private const string REDIRECT = "example-scheme://access_token";

		public static void Map(Router r, Store store)
		{
			// #1 password login (also the 3-minute keep-alive). App-level failures are codes, not HTTP errors.
			r.Post(ApiRoot.V1, "mobile/login", c =>
			{
				var args = c.Read<MobileLoginWithUserNameArgs>() ?? new MobileLoginWithUserNameArgs();
				AuthService.SplitUser(args.UserName, out string domain, out string user);
				if (string.IsNullOrEmpty(domain))
					domain = args.Domain;

				EmployeeRecord e = store.Auth.FindAccount(domain, user);
				if (e == null || !AuthService.PasswordMatches(e, args.Password))
					return new MobileLoginResult { Code = LoginResultCode.Failed, Pools = new int[0] };
				if (!e.Account.IsActive)
					return new MobileLoginResult { Code = LoginResultCode.InactiveAccount, Pools = new int[0] };

				Remember(e, args);
				return store.LoginResult(e);
			}, anonymous: true);

			// #2 SSO login / keep-alive: the login arguments come as the query string, the user from the Bearer token.
			r.Get(ApiRoot.V1, "mobile/getUserSettings", c =>
			{
				AuthOutcome outcome = store.Auth.Authenticate(c.Http.Request, out EmployeeRecord user);
				if (outcome == AuthOutcome.Inactive)
					return new MobileLoginResult { Code = LoginResultCode.InactiveAccount, Pools = new int[0] };
				if (outcome == AuthOutcome.None || outcome == AuthOutcome.BadCredentials)
					return Results.StatusCode(StatusCodes.Status403Forbidden);
				if (outcome != AuthOutcome.Ok)
				{
					c.Http.Response.Headers["WWW-Authenticate"] = "Bearer error=\"invalid_token\"";
					return Results.StatusCode(StatusCodes.Status401Unauthorized);
				}

				Remember(user, new MobileLoginArgs
				{
					UserAgent = c.Query.Get("UserAgent"),
					Version = c.Query.Get("Version"),
					FcmDeviceId = c.Query.Get("FcmDeviceId")
				});
				return store.LoginResult(user);
			}, anonymous: true);

			// #3 sign-out: the push token is forgotten and a Bearer token ends.
			r.Get(ApiRoot.V1, "mobile/signout", c =>
			{
				c.User.Account.FcmDeviceId = null;
				string header = c.Http.Request.Headers["Authorization"].ToString();
				if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
					store.Auth.Revoke(header.Substring(7).Trim());
				store.Record("signout", c.UserID, c.UserID, null);
				return true;
			});

			// #4 feature flags shown on the login screen: the company's SSO flag (no answer, and so no flag, when it is off).
			r.Get(ApiRoot.V2, "anonymous/features", c => store.Company.SsoEnabled ? new SSOFeatureFlagResult() : null, anonymous: true);

			// #5 SSO by e-mail: what the app needs to open the identity provider; the code comes from the provider.
			r.Get(ApiRoot.V2, "users/samltoken", c => new SingleSignOnData
			{
				CodeVerifier = Guid.NewGuid().ToString("N"),
				redirect_uri = REDIRECT,
				scope = SCOPE,
				client_id = "mellatra-mobile"
			}, anonymous: true);

			// The identity provider's sign-in page. Its user counts as signed in already, so it redirects at once to the
			// app's redirect_uri: with a code for the user of the e-mail (login_hint), or with an error for an unknown one.
			r.Get(ApiRoot.Auth, "connect/authorize", c =>
			{
				EmployeeRecord e = store.Auth.FindByEmail(c.Query.Get("login_hint"));
				string answer = e != null && e.Account.IsActive ? "code=" + Uri.EscapeDataString(store.Auth.IssueCode(e.ID)) : "error=access_denied";
				return Results.Redirect(c.Query.Get("redirect_uri") + "?" + answer);
			}, anonymous: true);

			// #7 e-mail verification probe: true while the user's primary e-mail is not confirmed.
			r.Get(ApiRoot.V2, "employees/email/requires-verification", c => !c.User.Account.EmailVerified);

			// #8 sets the primary e-mail and sends the verification mail to it (sending is forwarded, so recorded).
			r.Post(ApiRoot.V2, "employees/email/update-send-verification", c =>
			{
				string email = (c.Read<SSOEmailUpdateSendArgs>()?.Email ?? string.Empty).Trim();
				if (!System.Net.Mail.MailAddress.TryCreate(email, out System.Net.Mail.MailAddress address) || address.Address != email)
					return Results.Json(new { Message = "The e-mail address is not valid." }, statusCode: StatusCodes.Status400BadRequest);
				c.User.Account.Email = email;
				c.User.Account.EmailVerified = false;
				store.Record("email-verification", c.UserID, c.UserID, email);
				return new SSOEmailUpdateSendResult();
			});

			// #6 OAuth token endpoint (form-encoded): authorization_code and refresh_token grants.
			r.Post(ApiRoot.Auth, "connect/token", c =>
			{
				var form = new QueryArgs(c.Body);
				string grant = form.Get("grant_type");
				int employeeID;
				bool ok;
				if (grant == "authorization_code")
					ok = store.Auth.RedeemCode(form.Get("code"), out employeeID);
				else if (grant == "refresh_token")
					ok = store.Auth.RedeemRefreshToken(form.Get("refresh_token"), out employeeID);
				else
					return Results.Json(new { error = "unsupported_grant_type" }, statusCode: StatusCodes.Status400BadRequest);

				EmployeeRecord e = ok ? store.EmployeeOf(employeeID) : null;
				if (e == null || !e.Account.IsActive)
					return Results.Json(new { error = "invalid_grant" }, statusCode: StatusCodes.Status400BadRequest);

				store.Auth.IssueTokens(e.ID, out string access, out string refresh);
				return new
				{
					access_token = access,
					refresh_token = refresh,
					expires_in = (int)AuthService.AccessTokenLifetime.TotalSeconds,
					token_type = "Bearer",
					scope = SCOPE,
					AccessToken = access,
					RefreshToken = refresh
				};
			}, anonymous: true);
		}

		private static void Remember(EmployeeRecord e, MobileLoginArgs args)
		{
			if (!string.IsNullOrEmpty(args.FcmDeviceId))
				e.Account.FcmDeviceId = args.FcmDeviceId;
			else if (!string.IsNullOrEmpty(args.PushNotificationToken))
				e.Account.FcmDeviceId = args.PushNotificationToken;
			e.Account.UserAgent = args.UserAgent ?? e.Account.UserAgent;
			e.Account.Version = args.Version ?? e.Account.Version;
		}
	}
}
