using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Employees.Api
{
    public class EquipmentAttachmentService : GenericService<EquipmentAttachment>
    {
        public EquipmentAttachmentService() : base("equipmentattachments")
        {
        }

        /// <summary>
        /// The hash is passed to DataSync unchanged. The result carries a new Hash along with the
        /// created, updated and deleted records.
        /// </summary>
        public DataSyncResult<EquipmentAttachment> Sync(string hash)
        {
            return DataSync<EquipmentAttachment>(hash);
        }

        /// <summary>
        /// Downloads the Image/Video and save to cache path
        /// </summary>
        /// <param name="id">Id of equipment attachment</param>
        /// <param name="token">CancellationTokenSource token</param>
        /// <param name="progress">Receives progress callbacks that can be used to update the UI</param>
        public Task<FileDownloadResult> Download(int id, CancellationToken token, Action<DownloadProgressEventArgs> progress = null)
        {
            // Uses the "download" action. DownloadEquipmentAttachment differs only in using
            // "downloadfile".
            return FileDownload(GetUrl("download", id), token, progress);
        }

        /// <summary>
        /// Downloads the Image/Video and save to cache path
        /// </summary>
        /// <param name="id">Id of equipment attachment</param>
        /// <param name="token">CancellationTokenSource token</param>
        /// <param name="progress">Receives progress callbacks that can be used to update the UI</param>
        public Task<FileDownloadResult> DownloadEquipmentAttachment(int id, CancellationToken token, Action<DownloadProgressEventArgs> progress = null)
        {
            // Same as Download, but against the "downloadfile" action. Progress may be null.
            return FileDownload(GetUrl("downloadfile", id), token, progress);
        }
    }
}
