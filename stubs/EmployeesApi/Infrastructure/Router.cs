// Stands in for the remote Employees API server: route registration, credentials check and JSON answers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mellatra.Stubs.EmployeesApi.Data;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Mellatra.Stubs.EmployeesApi.Infrastructure
{
	/// <summary>The three roots the app talks to.</summary>
	public enum ApiRoot
	{
		/// <summary>/employeeapi/v1 (WebClient stack: v1 JSON, QueryResult/SaveResult with ID and an error dictionary).</summary>
		V1,
		/// <summary>/employeeapi/v2 (HttpClient stack: Newtonsoft defaults, SaveResult with EntityID).</summary>
		V2,
		/// <summary>/authenticationapi (OAuth token endpoint).</summary>
		Auth
	}

	public class Router
	{
		private readonly WebApplication app;
		private readonly Store store;

		public Router(WebApplication app, Store store)
		{
			this.app = app;
			this.store = store;
		}

		public static string Prefix(ApiRoot root)
		{
			switch (root)
			{
				case ApiRoot.V1: return "/employeeapi/v1/";
				case ApiRoot.V2: return "/employeeapi/v2/";
				default: return "/authenticationapi/";
			}
		}

		public void Get(ApiRoot root, string pattern, Func<Call, object> handler, bool anonymous = false)
		{
			Map("GET", root, pattern, handler, anonymous);
		}

		public void Post(ApiRoot root, string pattern, Func<Call, object> handler, bool anonymous = false)
		{
			Map("POST", root, pattern, handler, anonymous);
		}

		public void Delete(ApiRoot root, string pattern, Func<Call, object> handler, bool anonymous = false)
		{
			Map("DELETE", root, pattern, handler, anonymous);
		}

		public void Map(string verb, ApiRoot root, string pattern, Func<Call, object> handler, bool anonymous = false)
		{
			bool v2 = root != ApiRoot.V1;
			Func<HttpContext, Task<IResult>> endpoint = http => Handle(http, v2, handler, anonymous);
			app.MapMethods(Prefix(root) + pattern.TrimStart('/'), new[] { verb }, (Delegate)endpoint);
		}

		private async Task<IResult> Handle(HttpContext http, bool v2, Func<Call, object> handler, bool anonymous)
		{
			string body = await Call.ReadBodyAsync(http.Request);
			List<FilePart> parts = null;
			if (http.Request.ContentType != null && http.Request.ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
				parts = await FilePart.ReadAllAsync(http.Request);

			lock (store)
			{
				EmployeeRecord user = null;
				if (!anonymous)
				{
					switch (store.Auth.Authenticate(http.Request, out user))
					{
						case AuthOutcome.Ok:
							break;
						case AuthOutcome.BadToken:
							http.Response.Headers["WWW-Authenticate"] = "Bearer error=\"invalid_token\"";
							return Results.StatusCode(StatusCodes.Status401Unauthorized);
						default:
							// refused credentials: the v1 client signs out on 401, the v2 client on 403
							if (v2)
								return Results.StatusCode(StatusCodes.Status403Forbidden);
							http.Response.Headers["WWW-Authenticate"] = "Basic realm=\"employeeapi\"";
							return Results.StatusCode(StatusCodes.Status401Unauthorized);
					}
				}

				var call = new Call(http, user, body, parts);
				object result;
				try
				{
					result = handler(call);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine($"Employees API stand-in: {http.Request.Method} {http.Request.Path} failed: {ex}");
					return Results.Text(ex.Message, "text/plain", statusCode: StatusCodes.Status500InternalServerError);
				}
				if (result is IResult direct)
					return direct;
				if (result == null)
					return Results.NotFound();
				return Json.Result(result, v2);
			}
		}
	}
}
