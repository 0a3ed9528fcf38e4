// Stands in for the remote Employees API server: one incoming call (user, query, route values, body).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Mellatra.Stubs.EmployeesApi.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Mellatra.Stubs.EmployeesApi.Infrastructure
{
	public class Call
	{
		public Call(HttpContext http, EmployeeRecord user, string body, List<FilePart> parts)
		{
			Http = http;
			User = user;
			Body = body;
			Parts = parts ?? new List<FilePart>();
			Query = new QueryArgs(http.Request.QueryString.HasValue ? http.Request.QueryString.Value : null);
		}

		public HttpContext Http { get; }

		/// <summary>The signed-in employee (null on anonymous routes).</summary>
		public EmployeeRecord User { get; }

		public QueryArgs Query { get; }

		/// <summary>The raw request body as text (empty for GET and for multipart requests).</summary>
		public string Body { get; }

		/// <summary>The sections of a multipart body.</summary>
		public List<FilePart> Parts { get; }

		public int UserID => User?.ID ?? 0;

		public int Id(string name = "id")
		{
			object value = Http.GetRouteValue(name);
			return value != null && int.TryParse(value.ToString(), out int i) ? i : 0;
		}

		public string Route(string name)
		{
			return Http.GetRouteValue(name)?.ToString();
		}

		public T Read<T>()
		{
			return Json.Parse<T>(Body);
		}

		/// <summary>A body that is a bare number (some routes post just an id).</summary>
		public int ReadInt()
		{
			string text = (Body ?? string.Empty).Trim().Trim('"');
			return int.TryParse(text, out int i) ? i : 0;
		}

		/// <summary>A body that is a raw JSON string ("abc"), or empty for none.</summary>
		public string ReadRawString()
		{
			string text = (Body ?? string.Empty).Trim();
			if (text.Length == 0 || text == "null")
				return null;
			if (text.StartsWith("\""))
				return Json.Parse<string>(text);
			return text;
		}

		public static async Task<string> ReadBodyAsync(HttpRequest request)
		{
			if (request.ContentType != null && request.ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
				return string.Empty;
			using (var reader = new StreamReader(request.Body, Encoding.UTF8))
				return await reader.ReadToEndAsync();
		}
	}
}
