// Stands in for the remote Employees API server: one part of a multipart upload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace Mellatra.Stubs.EmployeesApi.Infrastructure
{
	/// <summary>
	/// A multipart section. Read with MultipartReader because the two clients differ: v1 sends a form-data part with an
	/// empty name holding JSON plus a "file" part; v2 sends one part whose disposition type is "file" (not form-data).
	/// </summary>
	public class FilePart
	{
		public string FileName { get; set; }
		public string ContentType { get; set; }
		public byte[] Content { get; set; }

		public bool IsFile => FileName != null;
		public string Text => Encoding.UTF8.GetString(Content);

		public static async Task<List<FilePart>> ReadAllAsync(HttpRequest request)
		{
			var parts = new List<FilePart>();
			if (!MediaTypeHeaderValue.TryParse(request.ContentType, out MediaTypeHeaderValue mediaType))
				return parts;

			string boundary = HeaderUtilities.RemoveQuotes(mediaType.Boundary).Value;
			if (string.IsNullOrEmpty(boundary))
				return parts;

			var reader = new MultipartReader(boundary, request.Body) { BodyLengthLimit = 64L * 1024 * 1024 };
			MultipartSection section;
			while ((section = await reader.ReadNextSectionAsync()) != null)
			{
				var part = new FilePart { ContentType = section.ContentType };
				if (ContentDispositionHeaderValue.TryParse(section.ContentDisposition, out ContentDispositionHeaderValue cd))
				{
					string file = HeaderUtilities.RemoveQuotes(cd.FileNameStar).Value;
					if (string.IsNullOrEmpty(file))
						file = HeaderUtilities.RemoveQuotes(cd.FileName).Value;
					part.FileName = string.IsNullOrEmpty(file) ? null : Path.GetFileName(file);
				}

				using (var ms = new MemoryStream())
				{
					await section.Body.CopyToAsync(ms);
					part.Content = ms.ToArray();
				}
				parts.Add(part);
			}
			return parts;
		}
	}
}
