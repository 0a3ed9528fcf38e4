/*
 * Data holder for a download outcome: a success flag, file size, file name, temp path and elapsed
 * time.
 */
using System;
using System.Net.Http;

namespace Mellatra.Core.Models
{
	public class HttpDownloadResult
	{
		public bool Success { get; set; }
		public long FileSize { get; set; }
		public string DownloadFileName { get; set; }
		public string TempFilePath { get; set; }
		public TimeSpan TotalTimeTaken { get; set; }

		public HttpDownloadResult ()
		{
		}
	}
}
