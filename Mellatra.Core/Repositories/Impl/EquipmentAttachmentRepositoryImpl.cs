/*
 * Serves equipment attachments for preventive-maintenance work. The attachment list for a work
 * order is read from a local EquipmentAttachments table, and that table is filled only by the base
 * class's pull sync through the private Insert, Update and Delete callbacks. The attachment list
 * for a piece of equipment always comes from the server. Both view methods first check fileCache
 * under the key (EquipmentAttachment type, id). On a miss they download the file when online and
 * move it into that cache, so later views of the same id need no network.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Client.Shared;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Models;
using Api = Mellatra.Employees.Api;

namespace Mellatra.Core.Repositories.Impl
{
    /// <summary>
    /// No ProcessPush override appears here, so local rows change only through the pull callbacks
    /// below.
    /// </summary>
    public class EquipmentAttachmentRepositoryImpl : AbstractOfflineRepository, IEquipmentAttachmentRespository
    {
        /// <summary>
        /// Holds downloaded attachment files keyed by entity type and id; both view methods read it
        /// and fill it.
        /// </summary>
        private readonly Infrastructure.IFileStorageService fileCache;

        /// <summary>
        /// Attachments hang off equipment, so the join through WorkOrderPm on EquipmentID returns
        /// every attachment of the work order's equipment. ID is aliased to match the model
        /// property. Sorting is case-insensitive and descending, so "b.pdf" comes before "A.pdf".
        /// </summary>
        private const string SQL_SELECT_BYWO = @"
SELECT 
    ea.EquipmentAttachmentID as ID, 
    ea.FileSize, 
    ea.FileName 
FROM 
    EquipmentAttachments ea 
    INNER JOIN WorkOrderPm wo ON ea.EquipmentID = wo.EquipmentID 
WHERE 
    wo.WorkOrderID = @WorkOrderID 
ORDER BY 
    ea.FileName COLLATE NOCASE DESC";

        private const string SQL_DELETE = "DELETE FROM EquipmentAttachments WHERE EquipmentAttachmentID = @EquipmentAttachmentID";

        private const string SQL_UPDATE = @"
UPDATE EquipmentAttachments SET    
    EquipmentID = @EquipmentID,
    FileName = @FileName,
    FileSize = @FileSize
WHERE EquipmentAttachmentID = @EquipmentAttachmentID";

        private const string SQL_INSERT = @"
INSERT INTO EquipmentAttachments(
    EquipmentAttachmentID,
    EquipmentID,
    FileName,
    FileSize
)
VALUES (
    @EquipmentAttachmentID,
    @EquipmentID,
    @FileName,
    @FileSize
)";

        public EquipmentAttachmentRepositoryImpl(
            Infrastructure.IDatabaseProvider databaseProvider,
            Infrastructure.ISettingsProvider settingsProvider,
            Infrastructure.IFileStorageService fileCache)
            : base(databaseProvider, settingsProvider)
        {
            this.fileCache = fileCache;
        }

        /// <summary>
        /// Reads only the local table, so it works offline but shows data only as fresh as the last
        /// pull.
        /// </summary>
        public Task<IEnumerable<EquipmentAttachment>> GetByWorkOrder(int workOrderID)
        {
            return Core.Sql.DataHelper.GetListAsync<EquipmentAttachment>(base.DB, SQL_SELECT_BYWO,
                DB.CreateParameter("@WorkOrderID", workOrderID));
        }


        /// <summary>
        /// Runs the remote call on a task-factory thread and waits for it there; there is no online
        /// check and no local fallback.
        /// </summary>
        public Task<List<EquipmentAttachment>> GetByEquipment(int equipmentId)
        {
            return Task<List<EquipmentAttachment>>.Factory.StartNew(() =>
                  RemoteFactory.Create<EquipmentService>().GetAttachmentsByEquipment(equipmentId).WaitResult());
        }

        /// <summary>
        /// On success, FileName and FilePath point at the cached file. On failure, Success is false
        /// and FailReason holds a localized message.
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

                // A cache hit returns at once without checking connectivity.
                var cached = this.fileCache.Get(typeof(EquipmentAttachment), id);
                if (cached != null)
                {
                    view.FileName = cached.Name;
                    view.FilePath = cached.FullName;
                }
                else
                {
                    // Offline with no cached copy, the method cannot fetch the file, so it reports
                    // failure.
                    if (AppGlobal.IsOnline())
                    {
                        // Progress is reported through onDownload while the call blocks this
                        // worker thread until the download returns.
                        view.DownloadInfo = RemoteFactory.Create<EquipmentAttachmentService>().Download(id, token, onDownload).WaitResult();
                        // Cancellation is checked only after the download returns. A cancelled
                        // download is never moved into the cache, so the next view tries again.
                        if (token.IsCancellationRequested)
                        {
                            view.Success = false;
                            view.FailReason = AppGlobal.Resources.GetString("You_cancelled_the_download");
                        }
                        else
                        {
                            // Moves the downloaded file under the same key that Get uses, so the
                            // next call for this id is a cache hit.
                            var movedFile = this.fileCache.MoveToCache(typeof(EquipmentAttachment), id, view.DownloadInfo.LocalFilePath);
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
        /// Matches ViewAttachment except that it calls DownloadEquipmentAttachment. It caches under
        /// the same EquipmentAttachment key, so a file fetched by either method is found by both
        /// for the same id.
        /// </summary>
        public Task<ViewModels.FileView> ViewAttachmentForEquipment(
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

                var cached = this.fileCache.Get(typeof(EquipmentAttachment), id);
                if (cached != null)
                {
                    view.FileName = cached.Name;
                    view.FilePath = cached.FullName;
                }
                else
                {
                    if (AppGlobal.IsOnline())
                    {
                        view.DownloadInfo = RemoteFactory.Create<EquipmentAttachmentService>().DownloadEquipmentAttachment(id, token, onDownload).WaitResult();
                        if (token.IsCancellationRequested)
                        {
                            view.Success = false;
                            view.FailReason = AppGlobal.Resources.GetString("You_cancelled_the_download");
                        }
                        else
                        {
                            var movedFile = this.fileCache.MoveToCache(typeof(EquipmentAttachment), id, view.DownloadInfo.LocalFilePath);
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
        /// These three row callbacks take the pull's connection instead of opening their own, so
        /// they run inside the sync's database work.
        /// </summary>
        private void Insert(EquipmentAttachment e, IDbConnection conn)
        {
            Core.Sql.DataHelper.ExecuteNonQuery(conn, SQL_INSERT,
                DB.CreateParameter("@EquipmentAttachmentID", e.ID),
                DB.CreateParameter("@EquipmentID", e.EquipmentID),
                DB.CreateParameter("@FileName", e.FileName),
                DB.CreateParameter("@FileSize", e.FileSize)
            );
        }

        private void Update(EquipmentAttachment e, IDbConnection conn)
        {
            Core.Sql.DataHelper.ExecuteNonQuery(conn, SQL_UPDATE,
                DB.CreateParameter("@EquipmentAttachmentID", e.ID),
                DB.CreateParameter("@EquipmentID", e.EquipmentID),
                DB.CreateParameter("@FileName", e.FileName),
                DB.CreateParameter("@FileSize", e.FileSize)
            );
        }

        private void Delete(int id, IDbConnection conn)
        {
            Core.Sql.DataHelper.ExecuteNonQuery(conn, SQL_DELETE,
                DB.CreateParameter("@EquipmentAttachmentID", id)
            );
        }

        /// <summary>
        /// Uses the same interval constant as gauge-reading sync.
        /// </summary>
        public override TimeSpan SyncFrequency
        {
            get { return Constants.WO_PM_SYNC_TIME; }
        }

        /// <summary>
        /// Sync runs only for users with ShowPM; initialSync does not affect the result.
        /// </summary>
        public override bool CanSync(ViewModels.UserInfo user, bool initialSync)
        {
            return user.ShowPM;
        }

        /// <summary>
        /// An Update callback is supplied here, whereas the file-attachment and gauge-reading pulls
        /// pass null for it.
        /// </summary>
        public override void ProcessPull(Action<DataSyncEventArgs> callback)
        {
            ProcessPullResult<EquipmentAttachment>("HashEquipmentAttachments",
                RemoteFactory.Create<EquipmentAttachmentService>().Sync, 
                callback, Insert, Update, Delete);
        }
    }
}
