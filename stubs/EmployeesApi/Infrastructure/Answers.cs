// Stands in for the remote Employees API server: the save results and file downloads its routes answer with.
using System.Collections.Generic;
using System.IO;
using Mellatra.Stubs.EmployeesApi.Data;
using Microsoft.AspNetCore.Http;
using V1SaveResult = Mellatra.Employees.Api.Models.SaveResult;
using V2SaveResult = Mellatra.Employees.Api.Client.v2Models.SaveResult;
using V2SaveResultError = Mellatra.Employees.Api.Client.v2Models.SaveResultError;

namespace Mellatra.Stubs.EmployeesApi.Infrastructure
{
	public static class Answers
	{
		/// <summary>v1: {"Success":true,"ID":id,"Errors":{}}.</summary>
		public static V1SaveResult Saved(int id)
		{
			return new V1SaveResult { Success = true, ID = id, Errors = new Dictionary<string, string>() };
		}

		/// <summary>v1 failure with an error key the app looks for (e.g. WorkOrder, AssetCodeAlreadyAssigned).</summary>
		public static V1SaveResult Failed(string key, string message)
		{
			return new V1SaveResult { Success = false, Errors = new Dictionary<string, string> { { key, message } } };
		}

		/// <summary>v2: {"Success":true,"EntityID":id,"Errors":[]}.</summary>
		public static V2SaveResult Saved2(int id)
		{
			return new V2SaveResult { Success = true, EntityID = id, Errors = new V2SaveResultError[0] };
		}

		public static V2SaveResult Failed2(string property, string message)
		{
			return new V2SaveResult
			{
				Success = false,
				Errors = new[] { new V2SaveResultError { Property = property, ErrorMessage = message } }
			};
		}

		/// <summary>File bytes with the headers the v1 client parses: Content-Disposition (quoted file name),
		/// Content-Type and Content-Length.</summary>
		public static IResult File(HttpContext http, StoredFile file)
		{
			string name = Path.GetFileName(file.FileName ?? "file.bin").Replace("\"", string.Empty);
			http.Response.Headers["Content-Disposition"] = $"attachment; filename=\"{name}\"";
			http.Response.ContentLength = file.Content.Length;
			return Results.Bytes(file.Content, file.ContentType ?? ContentTypeOf(name));
		}

		public static string ContentTypeOf(string fileName)
		{
			switch (Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant())
			{
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".png": return "image/png";
				case ".gif": return "image/gif";
				case ".pdf": return "application/pdf";
				case ".txt": return "text/plain";
				case ".mp4": return "video/mp4";
				default: return "application/octet-stream";
			}
		}
	}
}
