/*
 * Describes a finished file download by name, local path, size, elapsed time, source URL and MIME
 * type; only this assembly sets the values.
 */
using System;

namespace Mellatra.Employees.Api
{
    public class FileDownloadResult
    {
        public string FileName { get; internal set; }
        public string LocalFilePath { get; internal set; }
        public long FileSize { get; internal set; }
        public TimeSpan DownloadTime { get; internal set; }
        public string Url { get; internal set; }
        public string MimeType { get; internal set; }
    }
}
