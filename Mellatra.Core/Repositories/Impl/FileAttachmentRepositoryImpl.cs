/*
 * Manages file attachments on work orders, both online and offline. Reads go to the local
 * FileAttachments table when the work order is held locally or the device is offline, and to the
 * server otherwise. Create uploads at once when online. Offline, it stores a row under an offline
 * identifier and moves the file into the store's sync area. ProcessPush later uploads those rows
 * and then removes the local row and file. ProcessPull refreshes local rows using insert and
 * delete only, and ViewAttachment serves files from the store or downloads them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Client.Shared;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Models;
using Api = Mellatra.Employees.Api;
using Serilog;
using SerilogTimings;
using SerilogTimings.Extensions;

namespace Mellatra.Core.Repositories.Impl
{
    public class FileAttachmentRepositoryImpl : AbstractOfflineRepository, IFileAttachmentRepository
    {
        private readonly ICoreRepository coreRepository;
        private readonly Mellatra.Core.Infrastructure.IFileStorageService fileStore;

        /// <summary>
        /// Rows with a negative ID are the ones ProcessPush treats as not yet uploaded.
        /// </summary>
        private const string SQL_SELECT_SYNC = "SELECT FileAttachmentID AS ID, FileName, FileSize, WorkOrderID, DateUpdated FROM FileAttachments WHERE FileAttachmentID < 0";

        /// <summary>
        /// Sorted case-insensitively in descending file-name order, the same as the
        /// equipment-attachment list.
        /// </summary>
        private const string SQL_SELECT_BYWO = "SELECT FileAttachmentID AS ID, FileName, FileSize, WorkOrderID, DateUpdated FROM FileAttachments WHERE WorkOrderID = @WorkOrderID ORDER BY FileName COLLATE NOCASE DESC";

        private const string SQL_INSERT = "INSERT INTO FileAttachments(FileAttachmentID, WorkOrderID, FileName, FileSize, DateUpdated) VALUES (@FileAttachmentID, @WorkOrderID, @FileName, @FileSize, @DateUpdated)";

        private const string SQL_DELETE = "DELETE FROM FileAttachments WHERE FileAttachmentID = @FileAttachmentID";

        private const string HASH_KEY = "HashFileAttachment";

        public FileAttachmentRepositoryImpl(Infrastructure.IDatabaseProvider databaseProvider,
                                            Infrastructure.ISettingsProvider settingsProvider,
                                            ICoreRepository coreRepository,
                                            Infrastructure.IFileStorageService fileStore) 
            : base(databaseProvider, settingsProvider)
        {
            this.coreRepository = coreRepository;
            this.fileStore = fileStore;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, each module is checked against its own
        /// local-work-order test. For example, TR work order 42 that is not held locally goes to
        /// the server when online but reads the local table when offline. Module values other than
        /// TR and PM read locally only when offline.
        /// </summary>
        public Task<IEnumerable<FileAttachment>> GetByWorkOrder(int workOrderID, Module module = Module.TR)
        {
            if (module == Module.TR && coreRepository.IsTrWorkOrderLocal(workOrderID)
                || module == Module.PM && coreRepository.IsPMWorkOrderLocal(workOrderID)
                || !AppGlobal.IsOnline())
            {
                return Core.Sql.DataHelper.GetListAsync<FileAttachment>(
                    base.DB,
                    SQL_SELECT_BYWO,
                    DB.CreateParameter("@WorkOrderID", workOrderID)
                );
            }
            else
            {
                return RemoteFactory.Create<FileAttachmentService>().GetByWorkOrderAsync(workOrderID);
            }
        }

        /// <summary>
        /// Same cache-then-download flow as the equipment version, keyed by the FileAttachment
        /// type.
        /// </summary>
        public Task<ViewModels.FileView> ViewAttachment(
            int id,
            Action<Api.DownloadProgressEventArgs> onDownload,
            CancellationToken token)
        {
            return Task<ViewModels.FileView>.Factory.StartNew(() =>
            {
                var view = new ViewModels.FileView()
                {
                    Success = true
                };

                var cached = this.fileStore.Get(typeof(FileAttachment), id);
                if (cached != null)
                {
                    view.FileName = cached.Name;
                    view.FilePath = cached.FullName;
                }
                else
                {
                    if (AppGlobal.IsOnline())
                    {
                        view.DownloadInfo = RemoteFactory.Create<FileAttachmentService>().Download(id, token, onDownload).WaitResult();
                        if (token.IsCancellationRequested)
                        {
                            view.Success = false;
                            view.FailReason = AppGlobal.Resources.GetString("You_cancelled_the_download");
                        }
                        else
                        {
                            var movedFile = this.fileStore.MoveToCache(typeof(FileAttachment), id, view.DownloadInfo.LocalFilePath);
                            view.FileName = movedFile.Name;
                            view.FilePath = movedFile.FullName;
                        }
                    }
                    else
                    {
                        view.Success = false;
                        view.FailReason = AppGlobal.Resources.GetString("downloading_offline_alert");
                    }
                }

                return view;
            }, token);
        }

        /// <summary>
        /// On entry attachment.FileName holds a full local path; both branches shorten it to the
        /// bare file name before saving.
        /// </summary>
        public Task<SaveResult> Create(FileAttachment attachment, Module module)
        {
            return Task<SaveResult>.Factory.StartNew(() =>
            {
                using (Log.BeginTimedOperation(string.Format("Create Module={0} WoID={1} Online={2}",
                        module, attachment.WorkOrderID, AppGlobal.IsOnline())))
                {
                    // Passing false means a WorkOrderID of 0 is rejected. An invalid result is
                    // returned with nothing uploaded or stored.
                    var sr = this.IsValid(attachment, false);
                    if (sr.IsValid)
                    {
                        var file = new FileInfo(attachment.FileName);
                        if (AppGlobal.IsOnline())
                        {
                            attachment.FileName = file.Name;
                            attachment.FileSize = file.Length;
                            // Blocks until the upload finishes, so the pull below sees the new
                            // server row.
                            RemoteFactory.Create<FileAttachmentService>().Create(attachment, file.FullName).Wait();

                            // Only work orders kept locally need an immediate pull so the local
                            // list shows the new attachment; the pull is given a null callback.
                            if (module == Module.TR && coreRepository.IsTrWorkOrderLocal(attachment.WorkOrderID)
                                || module == Module.PM && coreRepository.IsPMWorkOrderLocal(attachment.WorkOrderID))
                            {
                                this.ProcessPull(null);
                            }
                        }
                        else
                        {
                            // The identifier, the row insert and the file move all run in one
                            // UnitOfWork callback on connection x.
                            Core.Sql.DataHelper.UnitOfWork(DB, x =>
                            {
                                // This identifier is what later places the row in SQL_SELECT_SYNC
                                // for ProcessPush.
                                attachment.ID = coreRepository.GetNextOfflineIdentifier();
                                attachment.FileName = Path.GetFileName(attachment.FileName);
                                attachment.FileSize = file.Length;
                                attachment.DateUpdated = DateTime.Now;
                                Insert(attachment, x);
                                // Moves the source file away from its original path under the key
                                // (FileAttachment, ID); ProcessPush reads it back with
                                // fileStore.Get under the same key.
                                fileStore.MoveToSync(typeof(FileAttachment), attachment.ID, file.FullName);
                            }, IsolationLevel.ReadCommitted);
                        }
                    }

                    // The SaveResult was built with a null entity, so on success it carries only
                    // validity, not the saved attachment.
                    return sr;
                }
            });
        }

        public SaveResult IsValid(FileAttachment attachment, bool bypassWoIdCheck)
        {
            var result = new SaveResult(null);

            // bypassWoIdCheck lets callers validate an attachment that has no work order yet.
            if (attachment.WorkOrderID == 0 && !bypassWoIdCheck)
                result.AddInvalid("WorkOrderID", AppGlobal.Resources.GetString("No_work_order_set"));

            if (attachment.FileName.IsEmpty())
            {
                result.AddInvalid("FileName", AppGlobal.Resources.GetString("Filename_is_empty"));
            }
            else if (attachment.FileName.Length < 3 || attachment.FileName.Length > 255)
            {
                result.AddInvalid("FileName", AppGlobal.Resources.GetString("Filename_length_validation"));
            }
            else if (IsOnlineImage(attachment.FileName))
            {
                result.AddInvalid("FileName", AppGlobal.Resources.GetString("online_image_validation"));
            }
            else
            {
                var file = new FileInfo(attachment.FileName);
                if (!file.Exists)
                {
                    result.AddInvalid("FileName", AppGlobal.Resources.GetString("file_not_found"));
                }
                else if (file.Length > 10485760L)
                {
                    result.AddInvalid("FileSize", AppGlobal.Resources.GetString("FileSize_max_validation"));
                }
                else if (file.Length <= 0L)
                {
                    result.AddInvalid("FileSize", AppGlobal.Resources.GetString("FileSize_min_validation"));
                }
            }

            return result;
        }

        private static bool IsOnlineImage(string fullPath)
        {
            // The prefix match ignores case, so "HTTPS:" matches and "ftp:" does not.
            return fullPath.StartsWith("http:", StringComparison.OrdinalIgnoreCase) 
                    || fullPath.StartsWith("https:", StringComparison.OrdinalIgnoreCase);
        }

        private void Insert(FileAttachment file, IDbConnection conn)
        {
            Core.Sql.DataHelper.ExecuteNonQuery(conn, SQL_INSERT,
                DB.CreateParameter("@FileAttachmentID", file.ID),
                DB.CreateParameter("@WorkOrderID", file.WorkOrderID),
                DB.CreateParameter("@FileName", file.FileName),
                DB.CreateParameter("@FileSize", file.FileSize),
                DB.CreateParameter("@DateUpdated", file.DateUpdated)
            );
        }

        private void Delete(int id, IDbConnection conn)
        {
            Core.Sql.DataHelper.ExecuteNonQuery(conn, SQL_DELETE,
                DB.CreateParameter("@FileAttachmentID", id)
            );
        }

        public override TimeSpan SyncFrequency
        {
            get { return Constants.WO_SYNC_TIME; }
        }

        public override bool CanSync(ViewModels.UserInfo user, bool initialSync)
        {
            return user.ShowTR || user.ShowPM;
        }

        /// <summary>
        /// Each pending row is uploaded first, and its local row and stored file are removed only
        /// after the upload succeeds. A failed upload therefore leaves both in place for the next
        /// push.
        /// </summary>
        public override void ProcessPush(Action<DataSyncEventArgs> callback)
        {
            var cnt = 0;
            var service = RemoteFactory.Create<FileAttachmentService>();

            Core.Sql.DataHelper.GetList<FileAttachment>(DB, SQL_SELECT_SYNC).Each(fa =>
            {
                using (var op = Log.BeginOperation("ProcessPush ID={AttachmentId} WoID={WorkOrderId}",
                        fa.ID, fa.WorkOrderID))
                {
                    try
                    {
                        var file = fileStore.Get(typeof(FileAttachment), fa.ID);
                        service.Create(fa, file.FullName).Wait();
                        
                        using (IDbConnection conn = DB.GetConnection(true))
                        {
                            Delete(fa.ID, conn);
                        }

                        file.TryDelete();
                        cnt++;
                        op.Complete();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "ProcessPush Failed ID={AttachmentId} WoID={WorkOrderId}",
                        fa.ID, fa.WorkOrderID);
                        // Rethrown after logging, so the failure reaches the caller instead of
                        // being counted; the completion callback below is then not reached.
                        throw;
                    }
                }
            });

            // The callback is called without a null check, so ProcessPush needs a non-null
            // callback. Sent is the number of rows uploaded.
            callback(new DataSyncEventArgs()
            {
                Direction = DataSyncDirection.Outgoing,
                Sent = cnt,
                ObjectType = typeof(FileAttachment)
            });
        }

        public override void ProcessPull(Action<DataSyncEventArgs> callback)
        {
            // Update is null, so the pull only inserts and deletes rows.
            ProcessPullResult<FileAttachment>(HASH_KEY,
                RemoteFactory.Create<FileAttachmentService>().Sync, callback, Insert, null, Delete);
        }
    }
}
