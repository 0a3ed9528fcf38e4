/*
 * Keeps inspection task attachments in a local table and pushes changes to the server during sync.
 * A new attachment is stored offline with a placeholder id. A delete either drops the row or, for
 * a row already on the server, sets DeleteSyncRequired. ProcessPush then uploads every row with a
 * negative AttachmentId and swaps in the server's id. After that it sends a server delete for each
 * flagged row and removes it locally. The `isSyncPushRunning` flag stops a second push from
 * starting while one is under way.
 */
using Mellatra.Core.Models;
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Client.v2Models;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Serilog;
using Serilog.Events;
using SerilogTimings.Extensions;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories.Impl
{
    using SaveResult = Mellatra.Employees.Api.Client.v2Models.SaveResult;

    public class InspectionTaskAttachmentRepositoryImpl : AbstractInspectionOfflineRepository, IInspectionTaskAttachmentRepository
    {
        private readonly Services.IHttpService httpService;
        private readonly ICoreRepository coreRepository;

        const string SQL_INSERT_LOCAL_TO_SYNC = @"INSERT INTO InspectionTaskAttachment(
AttachmentId,
InspectionTaskId,
FileName,
DeleteSyncRequired
) VALUES (
@AttachmentId,
@InspectionTaskId,
@FileName,
@DeleteSyncRequired)";

        /// <summary>
        /// Rows with a negative AttachmentId have not been uploaded yet; the upload half of the
        /// push is driven by this query.
        /// </summary>
        const string SQL_SELECT_ATTACHMENT_SYNC = @"SELECT AttachmentId, InspectionTaskId, FileName, DeleteSyncRequired FROM InspectionTaskAttachment WHERE AttachmentId < 0";
        /// <summary>
        /// Despite its name this is a SELECT; it lists rows that are waiting for a server-side
        /// delete.
        /// </summary>
        const string SQL_DELETE_ATTACHMENT_SYNC = @"SELECT AttachmentId, InspectionTaskId, FileName, DeleteSyncRequired FROM InspectionTaskAttachment WHERE DeleteSyncRequired = 1";

        const string SQL_UPLOAD_SYNC_COUNT = @"SELECT COUNT(*) FROM InspectionTaskAttachment WHERE AttachmentId < 0";
        const string SQL_DELETE_SYNC_COUNT = @"SELECT COUNT(*) FROM InspectionTaskAttachment WHERE DeleteSyncRequired = 1";

        /// <summary>
        /// Same selections as the two above, but limited to one inspection by joining each
        /// attachment to its task's InspectionId.
        /// </summary>
        const string SQL_SELECT_SINGLE_INSPECTION_ATTACHMENT_SYNC = @"SELECT AttachmentId, InspectionTaskId, FileName, DeleteSyncRequired FROM InspectionTaskAttachment ita INNER JOIN InspectionTask it ON ita.InspectionTaskId = it.TaskId WHERE AttachmentId < 0 AND it.InspectionId = @InspectionId";
        const string SQL_DELETE_SINGLE_INSPECTION_ATTACHMENT_SYNC = @"SELECT AttachmentId, InspectionTaskId, FileName, DeleteSyncRequired FROM InspectionTaskAttachment ita INNER JOIN InspectionTask it ON ita.InspectionTaskId = it.TaskId WHERE DeleteSyncRequired = 1 AND it.InspectionId = @InspectionId";

        public InspectionTaskAttachmentRepositoryImpl(Services.IHttpService httpService, ICoreRepository coreRepository) : base(AppGlobal.DatabaseProvider, AppGlobal.SettingsProvider)
        {
            this.httpService = httpService;
            this.coreRepository = coreRepository;
        }

        /// <summary>
        /// Builds the relative download URL from the attachment id and passes progress,
        /// cancellation and the optional target path straight to the HTTP service.
        /// </summary>
        public async Task<HttpDownloadResult> Download(int attachmentId, Action<HttpFileProgressArgs> progress, CancellationToken cancelToken, string downloadFilePath = null)
        {
            const string url = "inspections/tasks/attachments/download/{0}";
            return await httpService.Download(string.Format(url, attachmentId), progress, cancelToken, downloadFilePath);
        }

        /// <summary>
        /// Posts the file to the upload URL of the given task and returns the server's SaveResult,
        /// whose EntityID the push uses as the new attachment id.
        /// </summary>
        public async Task<SaveResult> Upload(int taskId, string filePath, Action<HttpFileProgressArgs> progress, CancellationToken canelToken)
        {
            const string url = "inspections/tasks/{0}/attachments/upload";
            return await httpService.Upload<SaveResult>(string.Format(url, taskId), filePath, progress, canelToken);
        }

        /// <summary>
        /// Records the attachment offline only, under an id from the core repository. The push
        /// selects only rows with a negative id, so this row is uploaded later only if that
        /// identifier is negative.
        /// </summary>
        public SaveResult UploadLocal(int taskId, string fileName)
        {
            var db = AppGlobal.DatabaseProvider;
            var newID = coreRepository.GetNextOfflineIdentifier();
            var result = new SaveResult();

            using (var conn = db.GetConnection(true))
            {
                DataHelper.ExecuteNonQuery(conn, SQL_INSERT_LOCAL_TO_SYNC,
                    db.CreateParameter("@AttachmentId", newID),
                    db.CreateParameter("@InspectionTaskId", taskId),
                    db.CreateParameter("@FileName", fileName),
                    db.CreateParameter("DeleteSyncRequired", 0));
            }

            result.Success = true;
            return result;
        }

        /// <summary>
        /// Posts to the delete URL, sending the attachment id both in the path and as the request
        /// body.
        /// </summary>
        public async Task<SaveResult> Delete(int attachmentId)
        {
            const string url = "inspections/tasks/attachments/delete/{0}";
            return await httpService.Post<SaveResult>(string.Format(url, attachmentId), attachmentId);
        }

        public SaveResult DeleteLocal(int attachmentId)
        {
            var result = new SaveResult();
            using (var conn = DB.GetConnection(true))
            {
                // If the attachment was never uploaded, just remove it from the local database.
                if (attachmentId < 0)
                {
                    DataHelper.ExecuteNonQuery(DB, "DELETE FROM InspectionTaskAttachment WHERE AttachmentId = @AttachmentId",
                    DB.CreateParameter("@AttachmentId", attachmentId));
                }
                else
                {
                    // Otherwise, just mark for delete and sync
                    DataHelper.ExecuteNonQuery(conn, "UPDATE InspectionTaskAttachment SET DeleteSyncRequired = 1 WHERE AttachmentId = @AttachmentId",
                    DB.CreateParameter("@AttachmentId", attachmentId));
                }
            }

            result.Success = true;
            return result;
        }

        /// <summary>
        /// Removes the row whatever the sign of its id, so no server delete is queued for it.
        /// </summary>
        public SaveResult ForceDeleteLocal(int attachmentId)
        {
            var result = new SaveResult();
            using (var conn = DB.GetConnection(true))
            {
                DataHelper.ExecuteNonQuery(DB, "DELETE FROM InspectionTaskAttachment WHERE AttachmentId = @AttachmentId",
                    DB.CreateParameter("@AttachmentId", attachmentId));
            }

            result.Success = true;

            return result;
        }

        public override bool CanSync(UserInfo user, bool initialSync)
        {
            // The initialSync flag is not consulted. Access passes when the enum value compares at
            // or above Edit, so any level ordered after Edit also qualifies.
            return user.ShowPI && user.IsAvailablePI && user.CanViewInspections >= Mellatra.Employees.Api.Models.FeatureAccessLevel.Edit;
        }

        public override TimeSpan SyncFrequency
        {
            get { return Constants.INSPECTION_SYNC_TIME; }
        }

        public override void ProcessPush(Action<DataSyncEventArgs> callback)
        {
            var count = 0;
            // Returns without calling the callback, so a caller waiting for a report gets none
            // from the overlapping call.
            if (isSyncPushRunning)
            {
                Log.Warning("ProcessPush: Push already running");
                return;
            }

            try
            {
                Log.Debug("ProcessPush: Starting push");
                isSyncPushRunning = true;

                // UPLOAD NEW ATTACHMENTS
                DataHelper.GetList<TaskAttachmentMetadataVM>(DB, SQL_SELECT_ATTACHMENT_SYNC).Each(task => SyncUploadAttachmentsToServer(task, ref count));
                var toUploadCount = count;

                // DELETE REMOVED ATTACHMENTS
                DataHelper.GetList<TaskAttachmentMetadataVM>(DB, SQL_DELETE_ATTACHMENT_SYNC).Each(task => SyncDeleteAttachmentsToServer(task, ref count));

                callback(new DataSyncEventArgs
                {
                    Direction = DataSyncDirection.Outgoing,
                    Sent = count,
                    ObjectType = typeof(TaskAttachmentMetadataVM)
                });
            }
            finally
            {
                // Reset in finally so a failed push does not block every later one.
                isSyncPushRunning = false;
            }
        }

        /// <summary>
        /// Adds pending uploads and pending deletes. For example, 2 negative-id rows and 1 flagged
        /// row give 3.
        /// </summary>
        public async override Task<int> GetPushSyncCountAsync()
        {
            var syncCount = await DataHelper.ExecuteCountAsync(DB, SQL_UPLOAD_SYNC_COUNT);
            syncCount += await DataHelper.ExecuteCountAsync(DB, SQL_DELETE_SYNC_COUNT);
            return syncCount;
        }

        #region Private functions

        /// <summary>
        /// Runs synchronously inside ProcessPush by blocking on the async Upload. On success it
        /// increments the caller's counter.
        /// </summary>
        void SyncUploadAttachmentsToServer(TaskAttachmentMetadataVM task, ref int success)
        {
            using (var op = Log.OperationAt(LogEventLevel.Information).Begin("SyncUpload AttachmentId={AttachmentId} TaskId={InspectionTaskId}", task.AttachmentId, task.InspectionTaskId))
            {
                var saveResult = new SaveResult();
                // Reads the file from the cache directory by its stored FileName, so the file must
                // still be there when the push runs.
                string fileToUpload = $"{Constants.CacheDirectory}/{task.FileName}";
                saveResult= Upload(task.InspectionTaskId, fileToUpload, null, CancellationToken.None).WaitResult();
                
                if (saveResult.Success)
                {
                    success++;
                }
                else
                {
                    // Throwing before the id update leaves the row negative, so it is picked up
                    // again on the next push.
                    throw new Exception("Cannot upload inspection task attachment to server");
                }

                // Replaces the placeholder id with the server's EntityID. Example: row -3 uploaded
                // and answered with 812 becomes row 812 and drops out of the negative-id upload
                // query.
                DataHelper.ExecuteNonQuery(DB, 
                    "UPDATE InspectionTaskAttachment SET AttachmentId = @AttachmentId WHERE AttachmentId = @PreviousId", 
                    DB.CreateParameter("@AttachmentId", saveResult.EntityID), 
                    DB.CreateParameter("@PreviousId", task.AttachmentId));
                
                op.Complete();
            }
        }

        /// <summary>
        /// Blocks on the server delete. A failure throws and leaves the flagged row in place for a
        /// later push.
        /// </summary>
        void SyncDeleteAttachmentsToServer(TaskAttachmentMetadataVM task, ref int success)
        {
            using (var op = Log.OperationAt(LogEventLevel.Information).Begin("SyncDelete AttachmentId={AttachmentId} TaskId={InspectionTaskId}", task.AttachmentId, task.InspectionTaskId))
            {
                var saveResult = new SaveResult();
                
                saveResult = Delete(task.AttachmentId).WaitResult();
                
                if (saveResult.Success)
                {
                    success++;
                }
                else
                {
                    throw new Exception("Cannot delete inspection task attachment to server");
                }

                // The local row is removed using the EntityID returned by the server delete call.
                DataHelper.ExecuteNonQuery(DB,
                    "DELETE FROM InspectionTaskAttachment WHERE AttachmentId = @AttachmentId",
                    DB.CreateParameter("@AttachmentId", saveResult.EntityID));
                
                op.Complete();
            }
        }

        #endregion
    }
}
