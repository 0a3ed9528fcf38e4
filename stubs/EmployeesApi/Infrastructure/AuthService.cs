// Stands in for the remote Employees API server: Basic credentials, and the Bearer tokens its token endpoint issues.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Mellatra.Stubs.EmployeesApi.Data;
using Microsoft.AspNetCore.Http;

namespace Mellatra.Stubs.EmployeesApi.Infrastructure
{
	public enum AuthOutcome
	{
		/// <summary>No Authorization header.</summary>
		None,
		Ok,
		/// <summary>Basic credentials that do not match an account (401 on v1, 403 on v2).</summary>
		BadCredentials,
		/// <summary>The account exists but is inactive (401 on v1, 403 on v2).</summary>
		Inactive,
		/// <summary>A Bearer token this server did not issue or that has expired (401).</summary>
		BadToken
	}

	public class AuthService
	{
		public static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromHours(1);
		public static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(10);

		private class Grant
		{
			public int EmployeeID;
			public DateTime Expires;
		}

		private readonly Dictionary<string, Grant> accessTokens = new Dictionary<string, Grant>();
		private readonly Dictionary<string, Grant> refreshTokens = new Dictionary<string, Grant>();
		private readonly Dictionary<string, Grant> codes = new Dictionary<string, Grant>();
		private readonly Func<IEnumerable<EmployeeRecord>> employees;

		public AuthService(Func<IEnumerable<EmployeeRecord>> employees)
		{
			this.employees = employees;
		}

		/// <summary>Splits "[domain\]user" into its parts (empty domain when absent).</summary>
		public static void SplitUser(string value, out string domain, out string user)
		{
			value = value ?? string.Empty;
			int slash = value.IndexOf('\\');
			domain = slash < 0 ? string.Empty : value.Substring(0, slash);
			user = slash < 0 ? value : value.Substring(slash + 1);
		}

		/// <summary>Finds the account by domain (when given) and user name, both case-insensitive.</summary>
		public EmployeeRecord FindAccount(string domain, string user)
		{
			var matches = employees()
				.Where(x => x.Account != null && string.Equals(x.Account.UserName, user, StringComparison.OrdinalIgnoreCase))
				.Where(x => string.IsNullOrEmpty(domain) || string.Equals(x.Account.Domain, domain, StringComparison.OrdinalIgnoreCase))
				.ToList();
			return matches.Count == 1 ? matches[0] : null;
		}

		public EmployeeRecord FindByEmail(string email)
		{
			if (string.IsNullOrWhiteSpace(email))
				return null;
			return employees().FirstOrDefault(x => x.Account != null
				&& string.Equals(x.Account.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		public static bool PasswordMatches(EmployeeRecord employee, string password)
		{
			return employee?.Account?.Password != null && employee.Account.Password == password;
		}

		public AuthOutcome Authenticate(HttpRequest request, out EmployeeRecord employee)
		{
			employee = null;
			string header = request.Headers["Authorization"].ToString();
			if (string.IsNullOrWhiteSpace(header))
				return AuthOutcome.None;

			if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				string decoded;
				try
				{
					decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
				}
				catch (FormatException)
				{
					return AuthOutcome.BadCredentials;
				}

				int colon = decoded.IndexOf(':');
				if (colon < 0)
					return AuthOutcome.BadCredentials;

				SplitUser(decoded.Substring(0, colon), out string domain, out string user);
				EmployeeRecord found = FindAccount(domain, user);
				if (found == null || !PasswordMatches(found, decoded.Substring(colon + 1)))
					return AuthOutcome.BadCredentials;
				if (!found.Account.IsActive)
					return AuthOutcome.Inactive;

				employee = found;
				return AuthOutcome.Ok;
			}

			if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
			{
				string token = header.Substring(7).Trim();
				if (!accessTokens.TryGetValue(token, out Grant grant) || grant.Expires < DateTime.UtcNow)
					return AuthOutcome.BadToken;

				employee = employees().FirstOrDefault(x => x.ID == grant.EmployeeID);
				if (employee == null)
					return AuthOutcome.BadToken;
				if (employee.Account != null && !employee.Account.IsActive)
					return AuthOutcome.Inactive;
				return AuthOutcome.Ok;
			}

			return AuthOutcome.BadCredentials;
		}

		/// <summary>An authorization code for the code grant (what the identity provider would hand back).</summary>
		public string IssueCode(int employeeID)
		{
			string code = NewSecret();
			codes[code] = new Grant { EmployeeID = employeeID, Expires = DateTime.UtcNow.Add(CodeLifetime) };
			return code;
		}

		public bool RedeemCode(string code, out int employeeID)
		{
			employeeID = 0;
			if (code == null || !codes.TryGetValue(code, out Grant grant))
				return false;
			codes.Remove(code);
			if (grant.Expires < DateTime.UtcNow)
				return false;
			employeeID = grant.EmployeeID;
			return true;
		}

		/// <summary>Exchanges a refresh token for new tokens; the old refresh token is spent.</summary>
		public bool RedeemRefreshToken(string refreshToken, out int employeeID)
		{
			employeeID = 0;
			if (refreshToken == null || !refreshTokens.TryGetValue(refreshToken, out Grant grant))
				return false;
			refreshTokens.Remove(refreshToken);
			employeeID = grant.EmployeeID;
			return true;
		}

		public void IssueTokens(int employeeID, out string accessToken, out string refreshToken)
		{
			accessToken = NewSecret();
			refreshToken = NewSecret();
			accessTokens[accessToken] = new Grant { EmployeeID = employeeID, Expires = DateTime.UtcNow.Add(AccessTokenLifetime) };
			refreshTokens[refreshToken] = new Grant { EmployeeID = employeeID, Expires = DateTime.MaxValue };
		}

		/// <summary>Ends a token's life early (sign-out).</summary>
		public void Revoke(string accessToken)
		{
			if (accessToken != null)
				accessTokens.Remove(accessToken);
		}

		private static string NewSecret()
		{
			return Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}
	}
}
