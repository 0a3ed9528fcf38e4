/*
 * Holds the outcome of one file download: name and path, a success flag with a failure reason, and
 * the raw download result. The internal setters mean only code in this assembly can fill it in.
 */
using Mellatra.Employees.Api;
using Cirrious.MvvmCross.ViewModels;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.ViewModels
{
    public class FileView 
    {
        public string FileName { get; internal set; }
        public string FilePath { get; internal set; }
        public bool Success { get; internal set; }
        public string FailReason { get; internal set; }
        public FileDownloadResult DownloadInfo { get; internal set; }
    }
}
