/*
 * Extends WebClient with chainable setters for the HTTP verb, the Content-Type, the Authorization
 * and Accept-Language headers. The verb stored by SetMethod stays on the instance and is applied
 * by GetWebRequest to every request made after it. The static constructor adds a process-wide
 * certificate callback through ServicePointManager.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Mellatra.Employees.Api.Client
{
	public class MellatraWebClient : WebClient
	{
		public string Method { get; set; }

        public string ContentType
        {
            get { return base.Headers[HttpRequestHeader.ContentType]; }
            set { base.Headers[HttpRequestHeader.ContentType] = value; }
        }

		static MellatraWebClient()
		{
            // The callback accepts a server certificate only when SslPolicyErrors is None.
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
		}

		/// <summary>
		/// Replaces the verb WebClient would choose (GET for DownloadString, POST for uploads)
		/// whenever Method is set.
		/// </summary>
		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest req = base.GetWebRequest(address);
            if (!string.IsNullOrWhiteSpace(Method))
			{
				req.Method = Method;
			}
			return req;
		}

        public MellatraWebClient SetJsonContentType()
        {
            ContentType = "application/json";
            return this;
        }

        public MellatraWebClient SetXWWWUrlContentType()
        {
            ContentType = "application/x-www-form-urlencoded";
            return this;
        }

		public MellatraWebClient SetMethod(string method)
		{
			Method = method;
			return this;
		}

		/// <summary>
		/// Throws on a blank user name or password. Otherwise it Base64-encodes "user:password" in
		/// Encoding.Default; for example, "a" and "b" give "Basic YTpi".
		/// </summary>
		public MellatraWebClient SetBasicAuthentication(string userName, string password)
		{
			if (string.IsNullOrWhiteSpace(userName))
				throw new ArgumentException("userName cannot be empty", "userName");

			if (string.IsNullOrWhiteSpace(password))
				throw new ArgumentException("password cannot be empty", "password");

			string plainAuth = userName + ":" + password;

			plainAuth = Convert.ToBase64String(Encoding.Default.GetBytes(plainAuth));
			base.Headers[HttpRequestHeader.Authorization] = "Basic " + plainAuth;
			return this;
		}

		/// <summary>
		/// Throws on a blank token, and otherwise replaces any existing Authorization header.
		/// </summary>
		public MellatraWebClient SetBearerAuthentication(string accessToken)
		{
			if (string.IsNullOrWhiteSpace(accessToken))
				throw new ArgumentException("password cannot be empty", "password");

			base.Headers[HttpRequestHeader.Authorization] = "Bearer " + accessToken;
			return this;
		}

		public MellatraWebClient RemoveOldAuthenticationToken()
		{
			base.Headers.Remove(HttpRequestHeader.Authorization);
			return this;
		}

		/// <summary>
		/// Uses CultureInfo.DefaultThreadCurrentCulture, which must be set beforehand for Name to
		/// be readable.
		/// </summary>
		public MellatraWebClient SetLocale()
		{
			base.Headers[HttpRequestHeader.AcceptLanguage] = CultureInfo.DefaultThreadCurrentCulture.Name;
			return this;
		}
	}
}
