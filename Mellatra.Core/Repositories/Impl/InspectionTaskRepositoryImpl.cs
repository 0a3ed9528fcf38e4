/*
 * Stores and reads inspection task results, serving reads from the local database and, on save,
 * either calling the server over HTTP or writing locally depending on connectivity. Local saves
 * set SyncRequired = 1 on the InspectionTask row. ProcessPush later posts each flagged row to the
 * server and clears the flag once that post succeeds. Pulls fetch changes from "sync/tasks" using
 * a hash kept in settings and apply them through Insert, Update and Delete, which write rows with
 * SyncRequired = 0. ForcePush pauses the background data sync service, pushes tasks, attachments
 * and inspections in that order, pulls again if anything was sent, and resumes the service if it
 * paused it, even when a later step throws.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;

using Serilog;
using Acr.IO;
using Serilog.Events;

using System.IO;
using System.Data;
using System.Threading;
using SerilogTimings;
using SerilogTimings.Extensions;

using Mellatra.Core.Models;
using Mellatra.Core.Services;
using Mellatra.Core.ViewModels;

using Mellatra.Employees.Api.Models;

using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels.Inspection.MyWorks;
using Mellatra.Employees.Api.Client.v2Models;

using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
using Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;

namespace Mellatra.Core.Repositories.Impl
{
    /// <summary>
    /// DB, SettingsProvider, the isSyncPushRunning and isSyncPullRunning flags and the pull helpers
    /// used below come from the AbstractInspectionOfflineRepository base class.
    /// </summary>
    public class InspectionTaskRepositoryImpl : AbstractInspectionOfflineRepository, IInspectionTaskRepository
    {
        private readonly IHttpService httpService;
        private readonly IFileSystem fileSystem;
        private readonly ICoreRepository coreRepository;
        private readonly IInspectionTaskAttachmentRepository inspectionTaskAttachmentRepository;
        private readonly IInspectionRepository inspectionRepository;
        /// <summary>
        /// Settings key under which the hash of the last task pull is stored and read back by
        /// SyncAsync; ForceSync and ProcessPull both pass it.
        /// </summary>
        private const string INSPECTION_TASK_HASH_KEY = "HashInspectionTask";

        /// <summary>
        /// Used only for attachment rows received from a pull, so DeleteSyncRequired starts at 0.
        /// </summary>
        private const string SQL_INSERT_INSPECTION_TASK_ATTACHMENT = @"
INSERT INTO InspectionTaskAttachment (
    AttachmentId,
    InspectionTaskID,
    FileName,
	DeleteSyncRequired
) VALUES (
    @AttachmentId,
    @InspectionTaskID,
    @FileName,
	@DeleteSyncRequired
)";
        /// <summary>
        /// Removes every attachment row of one task; Update runs it before reinserting the server's
        /// list.
        /// </summary>
        private const string SQL_DELETE_INSPECTION_TASK_ATTACHMENT = @"DELETE FROM InspectionTaskAttachment where InspectionTaskID = @TaskID";

        /// <summary>
        /// Rows inserted from pulled data carry SyncRequired = 0 so they are not pushed straight
        /// back.
        /// </summary>
        private const string SQL_INSERT_INSPECTION_TASK = @"
INSERT INTO InspectionTask (
    InspectionID,
    TaskID,
    TemplateTaskID,
    AreaID,
    Notes,
    RequiresCorrection,
    ScaleID,
    WorkOrderID,
	SyncRequired
) VALUES (
    @InspectionID,
    @TaskID,
    @TemplateTaskID,
    @AreaID,
    @Notes,
    @RequiresCorrection,
    @ScaleID,
    @WorkOrderID,
	@SyncRequired
)";

        /// <summary>
        /// TaskID appears both in SET and in WHERE, so the key is rewritten with its own value.
        /// </summary>
        private const string SQL_UPDATE_INSPECTION_TASK = @"
UPDATE InspectionTask SET
    InspectionID = @InspectionID,
    TaskID = @TaskID,
    TemplateTaskID = @TemplateTaskID,
    AreaID = @AreaID,
    Notes = @Notes,
    RequiresCorrection = @RequiresCorrection,
    ScaleID = @ScaleID,
    WorkOrderID = @WorkOrderID,
	SyncRequired = @SyncRequired
WHERE TaskID = @TaskID";

        private const string SQL_DELETE_INSPECTION_TASK = @"DELETE FROM InspectionTask where TaskID = @TaskID";

        /// <summary>
        /// TaskId is aliased to InspectionTaskId so each row maps onto
        /// InspectionTaskResultEntryArgs, the same type UpdateTask posts to the server.
        /// </summary>
        private const string SQL_SELECT_SYNC = @"SELECT TaskId AS InspectionTaskId, InspectionId, ScaleId, RequiresCorrection, Notes FROM InspectionTask WHERE SyncRequired = 1";
        private const string SQL_TASK_SYNC_COUNT = @"SELECT COUNT(*) FROM InspectionTask WHERE SyncRequired = 1";
        /// <summary>
        /// Run per task only after a successful post, so a failed push leaves the row flagged for
        /// the next attempt.
        /// </summary>
        private const string SQL_UPDATE_SYNC = @"UPDATE InspectionTask SET SyncRequired = 0 WHERE TaskId = @InspectionTaskId";

        /// <summary>
        /// Used by GetInspecttionTaskById to copy the server's work order and correction flag
        /// without touching SyncRequired.
        /// </summary>
        private const string SQL_UPDATE_INSPECTION_TASK_WORK_ORDER_ID = @"UPDATE InspectionTask SET WorkOrderID = @WorkOrderID, RequiresCorrection = @RequiresCorrection WHERE TaskID = @TaskID";

        /// <summary>
        /// The database and settings providers for the base class come from AppGlobal rather than
        /// from the constructor's parameters.
        /// </summary>
        public InspectionTaskRepositoryImpl(
            IHttpService httpService,
            ICoreRepository coreRepository,
            IInspectionTaskAttachmentRepository inspectionTaskAttachmentRepository,
            IInspectionRepository inspectionRepository,
            IFileSystem fileSystem) : base(AppGlobal.DatabaseProvider, AppGlobal.SettingsProvider)
        {
            this.httpService = httpService;
            this.coreRepository = coreRepository;
            this.inspectionTaskAttachmentRepository = inspectionTaskAttachmentRepository;
            this.inspectionRepository = inspectionRepository;
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// sectionId and areaId narrow the list only when greater than zero, so the default 0
        /// returns every task of the inspection.
        /// </summary>
        public Task<IEnumerable<InspectionTaskViewModel>> GetList(int inspectionId, int sectionId = 0, int areaId = 0)
        {
            // The inner joins drop tasks whose area, template task or template section row is
            // missing locally; the left join keeps unrated tasks, leaving Rating and ScaleText
            // null.
            var sql = SqlSelectBuilder.Create("InspectionTask it")
                .Join("INNER JOIN Areas a on it.AreaID = a.AreaID")
                .Join("INNER JOIN TemplateSectionTask tst on it.TemplateTaskID = tst.TemplateTaskID")
                .Join("INNER JOIN TemplateSection ts on tst.TemplateSectionID = ts.TemplateSectionID")
                .Join("LEFT OUTER JOIN ScaleDefinition sd on it.ScaleID = sd.ScaleID")
                .Select(
                    "it.InspectionID as InspectionId",
                    "it.TaskID as InspectionTaskId",
                    "it.TemplateTaskID as TemplateTaskId",
                    "it.AreaID as AreaId",
                    "it.Notes",
                    "it.RequiresCorrection",
                    "it.ScaleID as ScaleId",
                    "it.WorkOrderID as WorkOrderId",
                    "sd.Value as Rating",
                    "sd.Text as ScaleText",
                    "tst.Weight as Weight",
                    "tst.Description",
                    "tst.Sequence as TaskSequence",
                    "ts.Sequence as SectionSequence"
                )
                .Eq("it.InspectionID", inspectionId)
                .OrderBy("tst.Sequence");

            if (sectionId > 0)
                sql = sql.Eq("tst.TemplateSectionID", sectionId);
            if (areaId > 0)
                sql = sql.Eq("it.AreaID", areaId);

            // Rows are ordered by task sequence only, so tasks from different sections interleave
            // by their per-section sequence numbers.
            return DataHelper.GetListAsync<InspectionTaskViewModel>(DB, sql.ToString(), sql.Parameters.ToArray());
        }

        /// <summary>
        /// Reads one task by TaskID with the same joins as GetList, plus the section title.
        /// </summary>
        public Task<InspectionTaskViewModel> Get(int taskId)
        {
            var sql = SqlSelectBuilder.Create("InspectionTask it")
                .Join("INNER JOIN Areas a on it.AreaID = a.AreaID")
                .Join("INNER JOIN TemplateSectionTask tst on it.TemplateTaskID = tst.TemplateTaskID")
                .Join("INNER JOIN TemplateSection ts on tst.TemplateSectionID = ts.TemplateSectionID")
                .Join("LEFT OUTER JOIN ScaleDefinition sd on it.ScaleID = sd.ScaleID")
                .Select(
                    "it.InspectionID as InspectionId",
                    "it.TaskID as InspectionTaskId",
                    "it.TemplateTaskID as TemplateTaskId",
                    "it.AreaID as AreaId",
                    "it.Notes",
                    "it.RequiresCorrection",
                    "it.ScaleID as ScaleId",
                    "it.WorkOrderID as WorkOrderId",
                    "sd.Value as Rating",
                    "sd.Text as ScaleText",
                    "tst.Weight as Weight",
                    "tst.Description",
                    "tst.Sequence as TaskSequence",
                    "ts.Sequence as SectionSequence",
                    "ts.Title as TemplateSectionTitle"
                )
                .Eq("it.TaskID", taskId);

            return DataHelper.GetObjectAsync<InspectionTaskViewModel>(DB, sql.ToString(), sql.Parameters.ToArray());
        }

        public Task<IEnumerable<GenericListView>> GetAllFloors(int inspectionId)
        {
            // Selects floor name with area id, so distinct rows are floor and area pairs: two
            // areas on floor "1" give two rows named "1".
            var sql = SqlSelectBuilder.Create("InspectionTask it")
                .Join("INNER JOIN Areas a on it.AreaID = a.AreaID")
                .Select(
                    "a.Floor as Name",
                    "a.AreaId as ID"
                )
                .Eq("it.InspectionID", inspectionId)
                .NotEq("a.Floor", "")
                .OrderBy("Name");

            sql.Distinct = true;

            return DataHelper.GetListAsync<GenericListView>(DB, sql.ToString(), sql.Parameters.ToArray());
        }

        /// <summary>
        /// Always asks the server; no local copy is read for the previous result.
        /// </summary>
        public async Task<InspectionTaskVM> GetPreviousTaskResult(int inspectionTaskId)
        {
            return await httpService.Get<InspectionTaskVM>(String.Format("inspections/previousTaskResult/{0}", inspectionTaskId));
        }

        public async Task<IEnumerable<TaskAttachmentMetadataVM>> GetAttachments(int inspectionId, int taskId, bool includeDeleted = false)
        {
            // Inspections held locally read attachment metadata from the local table; all others
            // are fetched from the server.
            var local = coreRepository.IsInspectionLocal(inspectionId);

            IEnumerable<TaskAttachmentMetadataVM> list;
            if (local)
            {
                var sql = SqlSelectBuilder.Create("InspectionTaskAttachment ita")
                .Select(
                    "ita.AttachmentId",
                    "ita.InspectionTaskId",
                    "ita.FileName")
                .Eq("ita.InspectionTaskId", taskId);
                //filter results based on your sync/local state
                if (!includeDeleted)
                {
                    // Rows with DeleteSyncRequired = 1 are local deletions still waiting to reach
                    // the server.
                    sql.NotEq("ita.DeleteSyncRequired", 1);
                }
                list = await DataHelper.GetListAsync<TaskAttachmentMetadataVM>(DB, sql.ToString(), sql.Parameters.ToArray());
            }
            else
            {
                list = await httpService.Get<IEnumerable<TaskAttachmentMetadataVM>>(String.Format("inspections/tasks/{0}/attachments", taskId));
            }
            return list;
        }

        /// <summary>
        /// Writes locally on a thread-pool task without validation or any server call, leaving the
        /// row flagged for the next push.
        /// </summary>
        public async Task UpdateTaskFromList(InspectionTaskResultEntryArgs args)
        {
            await Task.Factory.StartNew(() => PersistTaskLocal(args));
        }

        /// <summary>
        /// Validates, then saves to the server when online and updateLocalOnly is false, otherwise
        /// writes locally for a later push.
        /// </summary>
        public async Task<SaveResult> UpdateTask(InspectionTaskResultEntryArgs args, CancellationToken cancelToken, string attachmentName = null, bool updateLocalOnly = false)
        {
            var result = new SaveResult(args);

            // Notes longer than 1000 characters are rejected; null or empty notes pass.
            if (!args.Notes.IsEmpty() && args.Notes.Length > 1000)
                result.AddInvalid("Notes", AppGlobal.Resources.GetString("Notes_legth_validation"));

            if (!string.IsNullOrEmpty(attachmentName))
            {
                // The attachment is looked up by name inside the cache directory, so callers must
                // already have copied it there.
                IFile file = fileSystem.GetFile($"{Constants.CacheDirectory}/{attachmentName}");

                if (!file.Exists)
                {
                    result.AddInvalid("Attachments", AppGlobal.Resources.GetString("file_not_found_error"));
                }
                else
                {
                    var info = new FileInfo(file.FullName);
                    // 10485760 bytes is 10 × 1024 × 1024, so files above 10 MiB are rejected and a
                    // 0-byte file fails the minimum check instead.
                    if (info.Length > 10485760L)
                    {
                        result.AddInvalid("Attachments", AppGlobal.Resources.GetString("FileSize_max_validation"));
                    }
                    else if (info.Length <= 0)
                    {
                        result.AddInvalid("Attachments", AppGlobal.Resources.GetString("FileSize_min_validation"));
                    }
                }
            }

            // Any validation error skips saving entirely, and the result carries the errors back
            // to the caller.
            if (result.IsValid)
            {
                if (AppGlobal.IsOnline() && !updateLocalOnly)
                {
                    // REMOTE
                    var taskResult = await PersistTaskRemote(args);
                    // On the remote path the validation result is replaced by the server's result
                    // converted through ToCoreResult.
                    result = taskResult.ToCoreResult(null);
                }
                else
                {
                    // LOCAL
                    PersistTaskLocal(args);
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow as the single-attachment overload, but checks every entry in the array.
        /// </summary>
        public async Task<SaveResult> UpdateTask(
            InspectionTaskResultEntryArgs args, 
            CancellationToken cancelToken, 
            FileAttachment[] fileAttachments = null, 
            bool updateLocalOnly = false)
        {
            var result = new SaveResult(args);

            if (!args.Notes.IsEmpty() && args.Notes.Length > 1000)
                result.AddInvalid("Notes", AppGlobal.Resources.GetString("Notes_legth_validation"));

            if (fileAttachments != null && fileAttachments.Length > 0)
            {
                // Null entries and entries with an empty FileName are skipped; each failing file
                // adds its own "Attachments" error, so one call can report several.
                for (int i = 0; i < fileAttachments.Length; i++)
                {
                    if (fileAttachments[i] != null)
                    {
                        if (!string.IsNullOrEmpty(fileAttachments[i].FileName))
                        {
                            IFile file = fileSystem.GetFile($"{Constants.CacheDirectory}/{fileAttachments[i].FileName}");

                            if (!file.Exists)
                            {
                                result.AddInvalid("Attachments", AppGlobal.Resources.GetString("file_not_found_error"));
                            }
                            else
                            {
                                var info = new FileInfo(file.FullName);
                                if (info.Length > 10485760L)
                                {
                                    result.AddInvalid("Attachments", AppGlobal.Resources.GetString("FileSize_max_validation"));
                                }
                                else if (info.Length <= 0)
                                {
                                    result.AddInvalid("Attachments", AppGlobal.Resources.GetString("FileSize_min_validation"));
                                }
                            }
                        }
                    }
                }
            }
            if (result.IsValid)
            {
                if (AppGlobal.IsOnline() && !updateLocalOnly)
                {
                    // REMOTE
                    var taskResult = await PersistTaskRemote(args);
                    result = taskResult.ToCoreResult(null);
                }
                else
                {
                    // LOCAL
                    PersistTaskLocal(args);
                }
            }

            return result;
        }

        /// <summary>
        /// Posts the task result to the inspection's save endpoint; used both for online saves and,
        /// blocking, by SyncTaskToServer.
        /// </summary>
        private async Task<Employees.Api.Client.v2Models.SaveResult> PersistTaskRemote(InspectionTaskResultEntryArgs args)
        {
            return await httpService.Post<Employees.Api.Client.v2Models.SaveResult>(string.Format("inspections/{0}/tasks/save", args.InspectionId), args);
        }

        /// <summary>
        /// Both branches set SyncRequired = 1 so ProcessPush picks the row up later.
        /// </summary>
        private void PersistTaskLocal(InspectionTaskResultEntryArgs args)
        {
            // LOCAL
            if (args.HasWorkOrderId)
            { 
                DataHelper.Execute(SqlUpdateBuilder.Create("InspectionTask")
                    .Set("ScaleId", args.ScaleId)
                    .Set("Notes", args.Notes)
                    .Set("SyncRequired", 1)
                    
                    .WhereEq("TaskID", args.InspectionTaskId)
                    
                    , true);
            }
            else
            {
                DataHelper.Execute(SqlUpdateBuilder.Create("InspectionTask")
                    .Set("ScaleId", args.ScaleId)
                    .Set("Notes", args.Notes)
                    .Set("SyncRequired", 1)
                    .Set("RequiresCorrection", args.RequiresCorrection)
                    
                    .WhereEq("TaskID", args.InspectionTaskId)
                    
                    , true);
            }
        }

        /// <summary>
        /// Builds its result from sectionId and only reads local data.
        /// </summary>
        public async Task<SaveResult> SaveSectionRatings(
            int sectionId,
            int inspectionId,
            int areaId)
        {
            var saveResult = new SaveResult(sectionId);
            
            // Selects the section's tasks for this inspection and area that still carry
            // SyncRequired = 1.
            var data = await DataHelper.GetListAsync<InspectionTaskResultEntryArgs>(
                SqlSelectBuilder.Create("InspectionTask it")
                .Join("INNER JOIN TemplateSectionTask tst on it.TemplateTaskId = tst.TemplateTaskId ")
                .Select(
                    "it.ScaleID",
                    "it.RequiresCorrection",
                    "it.Notes",
                    "it.TaskId",
                    "it.InspectionId")
                .Eq("tst.TemplateSectionId", sectionId)
                .Eq("it.InspectionId", inspectionId)
                .Eq("it.AreaId", areaId)
                .Eq("it.SyncRequired", 1));

            if (data.Any() && AppGlobal.IsOnline())
            {
            }

            return saveResult;
        }

        /// <summary>
        /// Applies one rating to a whole section and always writes locally, whether or not the
        /// device is online.
        /// </summary>
        public async Task<SaveResult> ApplyAllTasks(InspectionSectionResultEntryArgs args)
        {
            SaveResult result = new SaveResult(args);
            if (result.IsValid)
            {
                // LOCAL
                PersistAllTasksLocal(args);
            }
            return result;
        }

        private async Task<Employees.Api.Client.v2Models.SaveResult> PersistAllTasksRemote(InspectionSectionResultEntryArgs args)
        {
            return await httpService.Post<Employees.Api.Client.v2Models.SaveResult>(string.Format("inspections/{0}/sections/save", args.InspectionId), args);            
        }

        /// <summary>
        /// Two separate updates: the first sets the rating on every task of the section in that
        /// area, the second restores correction on tasks that have work orders.
        /// </summary>
        private void PersistAllTasksLocal(InspectionSectionResultEntryArgs args)
        {
            using (IDbConnection conn = DB.GetConnection(true))
            {
                // The subquery limits the update to template tasks of the given section, since
                // InspectionTask rows store only TemplateTaskId, not a section.
                DataHelper.ExecuteNonQuery(conn, @"UPDATE InspectionTask
                    SET ScaleID = @ScaleID, RequiresCorrection = @RequiresCorrection, SyncRequired = 1
                    WHERE AreaID = @AreaId and InspectionID = @InspectionId and TemplateTaskId in
                        (SELECT TemplateTaskId from TemplateSectionTask WHERE TemplateSectionID = @TemplateSectionId)",
                    DB.CreateParameter("@ScaleID", args.ScaleId),
                    DB.CreateParameter("@RequiresCorrection", args.RequiresCorrection),
                    DB.CreateParameter("@AreaId", args.AreaId),
                    DB.CreateParameter("@TemplateSectionId", args.TemplateSectionId),
                    DB.CreateParameter("@InspectionId", args.InspectionId));
            }

            // Always apply work orders if they exist.
            if (!args.RequiresCorrection)
            {
                using (IDbConnection applyWoConn = DB.GetConnection(true))
                {
                    DataHelper.ExecuteNonQuery(applyWoConn, @"UPDATE InspectionTask
                    SET RequiresCorrection = 1, SyncRequired = 1
                    WHERE WorkOrderId IS NOT NULL And AreaID = @AreaId and InspectionID = @InspectionId and TemplateTaskId in
                        (SELECT TemplateTaskId from TemplateSectionTask WHERE TemplateSectionID = @TemplateSectionId)",
                        DB.CreateParameter("@AreaId", args.AreaId),
                        DB.CreateParameter("@TemplateSectionId", args.TemplateSectionId),
                        DB.CreateParameter("@InspectionId", args.InspectionId));
                }
            }
        }

        /// <summary>
        /// Counts the inspection's tasks that have no ScaleId yet, meaning not rated; the join to
        /// Areas means tasks without a local area row are not counted.
        /// </summary>
        public async Task<int> GetIncompleteTasks(int inspectionId)
        {
            var sql = SqlSelectBuilder.Create("InspectionTask it")
                .Join("INNER JOIN Areas a on it.AreaID = a.AreaID")
                .Select(
                    "COUNT(*)"
                )
                .Eq("it.InspectionId", inspectionId)
                .IsNull("it.ScaleId");

            return await DataHelper.ExecuteCountAsync(DB, sql.ToString(), sql.Parameters.ToArray());
        }

        #region Sync

        /// <summary>
        /// Pull callback for new server tasks; the row and its attachments are written on the same
        /// connection the pull supplies.
        /// </summary>
        private void Insert(InspectionTaskSM task, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT_INSPECTION_TASK,
                DB.CreateParameter("@InspectionID", task.InspectionId),
                DB.CreateParameter("@TaskID", task.ID),
                DB.CreateParameter("@TemplateTaskID", task.TemplateTaskId),
                DB.CreateParameter("@AreaID", task.AreaId),
                DB.CreateParameter("@Notes", task.Notes),
                DB.CreateParameter("@RequiresCorrection", task.RequiresCorrection),
                DB.CreateParameter("@ScaleID", task.ScaleId),
                DB.CreateParameter("@WorkOrderID", task.WorkOrderId),
                DB.CreateParameter("@SyncRequired", 0));

            foreach (var attachment in task.Attachments)
            {
                InsertInspectionAttachment(attachment, conn);
            }
        }

        /// <summary>
        /// Pull callback for changed tasks; the attachment list is replaced rather than merged, by
        /// deleting all of the task's attachments and reinserting the server's list.
        /// </summary>
        private void Update(InspectionTaskSM task, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_UPDATE_INSPECTION_TASK,
                DB.CreateParameter("@InspectionID", task.InspectionId),
                DB.CreateParameter("@TaskID", task.ID),
                DB.CreateParameter("@TemplateTaskID", task.TemplateTaskId),
                DB.CreateParameter("@AreaID", task.AreaId),
                DB.CreateParameter("@Notes", task.Notes),
                DB.CreateParameter("@RequiresCorrection", task.RequiresCorrection),
                DB.CreateParameter("@ScaleID", task.ScaleId),
                DB.CreateParameter("@WorkOrderID", task.WorkOrderId),
                DB.CreateParameter("@SyncRequired", 0));

            DeleteInspectionAttachment(task.ID, conn);
            foreach (var attachment in task.Attachments)
            {
                InsertInspectionAttachment(attachment, conn);
            }
        }

        /// <summary>
        /// Pull callback for removed tasks; attachment rows are deleted with the task so none are
        /// left orphaned.
        /// </summary>
        private void Delete(int id, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE_INSPECTION_TASK,
                DB.CreateParameter("@TaskID", id));

            DeleteInspectionAttachment(id, conn);
        }

        /// <summary>
        /// The DeleteSyncRequired flag starts at 0 because these rows come from the server.
        /// </summary>
        private void InsertInspectionAttachment(TaskAttachmentMetadataVM attachment, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT_INSPECTION_TASK_ATTACHMENT,
                DB.CreateParameter("@AttachmentId", attachment.AttachmentId),
                DB.CreateParameter("@InspectionTaskID", attachment.InspectionTaskId),
                DB.CreateParameter("@FileName", attachment.FileName),
                DB.CreateParameter("@DeleteSyncRequired", 0));
        }

        private void DeleteInspectionAttachment(int id, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE_INSPECTION_TASK_ATTACHMENT,
                DB.CreateParameter("@TaskID", id));
        }

        /// <summary>
        /// Runs a pull immediately; it returns null if a pull is already in progress.
        /// </summary>
        public async Task<DataSyncResult<InspectionTaskSM>> ForceSync()
        {
            return await SyncAsync(INSPECTION_TASK_HASH_KEY);
        }

        /// <summary>
        /// The order is wait, pause, count, push tasks, push attachments, push inspections,
        /// optionally pull, resume; the data sync service stays paused throughout so it cannot run
        /// alongside these steps.
        /// </summary>
        public async Task<InspectionPushSyncResults> ForcePush()
        {
            using (Log.BeginTimedOperation("ForcePush", null, LogEventLevel.Information))
            {
                // Tracks whether this call paused the service, so the finally block resumes only
                // in that case.
                bool datasync_paused = false;

                try
                {
                    // Waiting first keeps the pause from landing in the middle of a background
                    // run.
                    if (AppGlobal.DataSyncService.IsRunning)
                    {
                        using (Log.BeginTimedOperation("ForcePush: Wait for datasync", null, LogEventLevel.Information))
                        {
                            await AppGlobal.DataSyncService.WaitForRunCompletionAsync();
                        }
                    }
                    AppGlobal.DataSyncService.Pause();
                    datasync_paused = true;

                    InspectionPushSyncResults results = new InspectionPushSyncResults();
                    results.TaskSyncCount = await GetPushSyncCountAsync();
                    // The other two repositories are cast to the offline base types, so their
                    // implementations must derive from them or the cast throws.
                    results.AttachmentSyncCount = await ((AbstractInspectionOfflineRepository)inspectionTaskAttachmentRepository).GetPushSyncCountAsync();
                    results.HistorySyncCount = await ((AbstractInspectionOfflineRepository)inspectionRepository).GetPushSyncCountAsync();

                    using (var op = Log.BeginOperation("ForcePush: Push {TaskSyncCount} Tasks", results.TaskSyncCount))
                    {
                        // The callback adds the sent count into results; awaiting the task ensures
                        // the count is complete before it is logged.
                        await Task.Factory.StartNew(() => ProcessPush((DataSyncEventArgs x) => results.TaskSentCount += x.Sent));
                        op.CompleteWithMessage("- {TaskSentCount} tasks sent", results.TaskSentCount);
                    }

                    using (var op = Log.BeginOperation("ForcePush: Push {AttachmentSyncCount} Attachments", results.AttachmentSyncCount))
                    {
                        await Task.Factory.StartNew(() => ((AbstractOfflineRepository)inspectionTaskAttachmentRepository).ProcessPush((DataSyncEventArgs y) => results.AttachmentSentCount += y.Sent));
                        op.CompleteWithMessage("- {AttachmentSentCount} attachments sent", results.AttachmentSentCount);
                    }

                    using (var op = Log.BeginOperation("ForcePush: Push {HistorySyncCount} Inspections", results.HistorySyncCount))
                    {
                        await Task.Factory.StartNew(() => ((AbstractOfflineRepository)inspectionRepository).ProcessPush((DataSyncEventArgs z) => results.HistorySentCount += z.Sent));
                        op.CompleteWithMessage("- {HistorySentCount} attachments sent", results.HistorySentCount);
                    }

                    Log.Information($"ForcePush: TotalItems={results.TotalItems} SentItems={results.SentItems}");

                    // A pull follows only when something was sent, refreshing inspections first
                    // and then tasks from the server's copy.
                    if (results.SentItems > 0)
                    {
                        using (var op = Log.BeginOperation("ForcePush: Pull inspection"))
                        {
                            await inspectionRepository.ForceSync();
                            op.Complete();
                        }
                        using (var op = Log.BeginOperation("ForcePush: Pull tasks"))
                        {
                            await ForceSync();
                            op.Complete();
                        }
                    }

                    // The flag is cleared right after resuming so the finally block does not
                    // resume a second time.
                    AppGlobal.DataSyncService.Resume();
                    datasync_paused = false;

                    return results;
                }
                finally
                {
                    // Reached on an exception after the pause, so the background service is not
                    // left paused.
                    if (datasync_paused)
                        AppGlobal.DataSyncService.Resume();
                }
            }
        }

        public override TimeSpan SyncFrequency { get { return Constants.INSPECTION_SYNC_TIME; } }

        /// <summary>
        /// All three user checks must pass; the last needs inspection access of at least ReadOnly
        /// in FeatureAccessLevel's order.
        /// </summary>
        public override bool CanSync(UserInfo user, bool initialSync)
        {
            return user.ShowPI &&
                user.IsAvailablePI &&
                user.CanViewInspections >= FeatureAccessLevel.ReadOnly;
        }

        /// <summary>
        /// Posts every flagged task one by one on the calling thread and then reports the number
        /// sent through the callback once.
        /// </summary>
        public override void ProcessPush(Action<DataSyncEventArgs> callback)
        {
            int success = 0;

            // A second call while a push runs returns at once without invoking the callback, so
            // callers relying on its count see no update.
            if (isSyncPushRunning)
            {
                Log.Warning("ProcessPush: Push already running");
                return;
            }

            try
            {
                Log.Debug("ProcessPush: Starting push");
                isSyncPushRunning = true;

                // success is passed by ref so each SyncTaskToServer call can add to the shared
                // count.
                DataHelper.GetList<InspectionTaskResultEntryArgs>(DB, SQL_SELECT_SYNC)
                    .Each(task => SyncTaskToServer(task, ref success));

                // If an exception escapes the loop, this callback is skipped and the finally block
                // still clears the running flag.
                callback(new DataSyncEventArgs { Direction = DataSyncDirection.Outgoing, Sent = success, ObjectType = typeof(InspectionTaskSM) });
            }
            finally
            {
                isSyncPushRunning = false;
            }
        }

        /// <summary>
        /// Counts rows still flagged for push; ForcePush reports it as TaskSyncCount.
        /// </summary>
        public override async Task<int> GetPushSyncCountAsync()
        {
            int syncCount = await DataHelper.ExecuteCountAsync(DB, SQL_TASK_SYNC_COUNT);
            return syncCount;
        }

        /// <summary>
        /// Async pull used by ForceSync; the running flag makes an overlapping call return null
        /// instead of starting a second pull.
        /// </summary>
        private async Task<DataSyncResult<InspectionTaskSM>> SyncAsync(string hashKey = INSPECTION_TASK_HASH_KEY)
        {
            if (isSyncPullRunning) return null;

            try
            {
                isSyncPullRunning = true;
                // A null hash is sent when no pull has stored one yet.
                string hash = SettingsProvider.GetValue(hashKey, null);

                DataSyncResult<InspectionTaskSM> result = await this.httpService.Sync<DataSyncResult<InspectionTaskSM>>("sync/tasks", hash);

                // The base class applies the server's changes through the Insert, Update and
                // Delete callbacks, using the same hash key.
                await this.ProcessPullServerResultAsync(hashKey, result, Insert, Update, Delete);

                return result;
            }
            finally
            {
                isSyncPullRunning = false;
            }
        }

        /// <summary>
        /// Blocking form of the pull request, passed to ProcessPullResult by ProcessPull.
        /// </summary>
        private DataSyncResult<InspectionTaskSM> Sync(string hash)
        {
            return this.httpService.Sync<DataSyncResult<InspectionTaskSM>>("sync/tasks", hash).WaitResult();
        }

        public override void ProcessPull(Action<DataSyncEventArgs> callback)
        {
            this.ProcessPullResult<InspectionTaskSM>(INSPECTION_TASK_HASH_KEY, Sync, callback, Insert, Update, Delete);
        }

        /// <summary>
        /// Handles one flagged task: post it, count it, then clear its SyncRequired flag.
        /// </summary>
        private void SyncTaskToServer(InspectionTaskResultEntryArgs task, ref int success)
        {
            using (var timedOp = Log.OperationAt(LogEventLevel.Information)
                .Begin("SyncTask InspectionId={InspectionId} TaskId={InspectionTaskId}", task.InspectionId, task.InspectionTaskId))
            {
                // Blocks on the post because ProcessPush runs synchronously.
                var result = PersistTaskRemote(task).WaitResult();
                if (result.Success)
                {
                    success++;
                }
                else
                {
                    // Throwing here skips the flag reset below, so the row stays pending and is
                    // retried on a later push.
                    throw new Exception("Fail to save inspection task to server");
                }

                DataHelper.ExecuteNonQuery(DB, SQL_UPDATE_SYNC,
                    DB.CreateParameter("@InspectionTaskId", task.InspectionTaskId));

                // Marks the timed operation complete only on success; otherwise it is disposed as
                // incomplete.
                timedOp.Complete();
            }
        }

        /// <summary>
        /// Fetches the task from the server and, when it has a work order, mirrors the work order
        /// and correction flag into the local row.
        /// </summary>
        public async Task<InspectionTaskVM> GetInspecttionTaskById(int inspectionTaskId)
        {
            InspectionTaskVM inspectionTask = await httpService.Get<InspectionTaskVM>(string.Format("inspections/tasks/{0}", inspectionTaskId));

            // always apply the work order's requires correction
            if (inspectionTask != null && inspectionTask.WorkOrderId.HasValue)
            {
                // SyncRequired is not set, so these server values are not pushed back; a null
                // server result skips the local write and is returned as is.
                using (IDbConnection conn = DB.GetConnection(true))
                DataHelper.ExecuteNonQuery(conn, SQL_UPDATE_INSPECTION_TASK_WORK_ORDER_ID,
                    DB.CreateParameter("@WorkOrderId", inspectionTask.WorkOrderId),
                    DB.CreateParameter("@RequiresCorrection", inspectionTask.RequiresCorrection),
                    DB.CreateParameter("@TaskID", inspectionTask.InspectionTaskId));
                return inspectionTask;
            }
            else
                return inspectionTask;
        }
        #endregion
    }
}
