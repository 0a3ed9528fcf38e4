// Stand-in for Mono.Android (Xamarin.Android): Android.Content.ContentResolver over files the app and the host share.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Database;

namespace Android.Content
{
	/// <summary>Opens file: URIs and the content: URIs handed out for files (FileProvider, the gallery).</summary>
	public class ContentResolver : Java.Lang.Object
	{
		private static readonly Dictionary<string, string> contentFiles = new Dictionary<string, string>();
		private static int published;

		internal static ContentResolver Instance { get; } = new ContentResolver();

		/// <summary>Makes a content: URI stand for a file.</summary>
		internal static Android.Net.Uri Publish(string authority, string filePath)
		{
			lock (contentFiles)
			{
				var uri = Android.Net.Uri.Parse("content://" + authority + "/files/" + (++published) + "/" + Uri.EscapeDataString(Path.GetFileName(filePath)));
				contentFiles[uri.ToString()] = filePath;
				return uri;
			}
		}

		/// <summary>The file a file: or content: URI stands for, or null.</summary>
		internal static string FilePathOf(Android.Net.Uri uri)
		{
			if (uri == null)
				return null;
			if (uri.Scheme == "file")
				return uri.Path;
			lock (contentFiles)
				return contentFiles.TryGetValue(uri.ToString(), out var path) ? path : null;
		}

		private static string Require(Android.Net.Uri uri)
		{
			return FilePathOf(uri) ?? throw new FileNotFoundException("No content provider for " + uri);
		}

		public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(Require(uri));

		public void NotifyChange(Android.Net.Uri uri, Java.Lang.Object observer)
		{
		}

		/// <summary>One row for a known file: columns _data (path), _display_name and _size.</summary>
		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var path = FilePathOf(uri);
			if (path == null)
				return null;
			var row = new Dictionary<string, string>
			{
				["_data"] = path,
				["_display_name"] = Path.GetFileName(path),
				["_size"] = File.Exists(path) ? new FileInfo(path).Length.ToString() : "0",
			};
			var columns = projection ?? new[] { "_data", "_display_name", "_size" };
			var values = new string[columns.Length];
			for (int i = 0; i < columns.Length; i++)
				values[i] = row.TryGetValue(columns[i], out var v) ? v : null;
			return new ListCursor(columns, new List<string[]> { values });
		}
	}
}
