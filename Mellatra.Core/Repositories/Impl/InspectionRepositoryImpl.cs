using Mellatra.Employees.Api.Client.v2Models;
using Mellatra.Employees.Api.Client.v2Models.Inspections;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Queries;
using Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Services;
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using SerilogTimings.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Inspection = Mellatra.Core.Views.Inspections.Inspection;

namespace Mellatra.Core.Repositories.Impl
{
    public class InspectionRepositoryImpl : AbstractInspectionOfflineRepository, IInspectionRepository
    {
        /// <summary>
        /// Settings key under which the last inspection sync hash is kept. Pulls send the stored
        /// value back to the server.
        /// </summary>
        private const string INSPECTION_HASH_KEY = "HashInspection";

        private readonly IHttpService httpService;
        private readonly ICoreRepository coreRepository;


        private const string SQL_INSERT_INSPECTION_HISTORIES = @"
INSERT INTO InspectionHistory(
    InspectionID,
    HistoryID,
    Notes,
    Duration,
    HistoryDate,
    EmployeeID,
    EmployeeName,
    Event,
    EmployeeUpdatedID,
	EmployeeUpdatedName,
	WorkStartedDate
) VALUES (
    @InspectionID,
    @HistoryID,
    @Notes,
    @Duration,
    @HistoryDate,
    @EmployeeID,
    @EmployeeName,
    @Event,
    @EmployeeUpdatedID,
	@EmployeeUpdatedName,
	@WorkStartedDate
)";

        /// <summary>
        /// WorkStartedDate is not set here, so an update keeps the value already stored for that
        /// history.
        /// </summary>
        private const string SQL_UPDATE_INSPECTION_HISTORIES = @"
UPDATE InspectionHistory SET
    InspectionID = @InspectionID,
    HistoryID = @HistoryID,
    Notes = @Notes,
    Duration = @Duration,
    HistoryDate = @HistoryDate,
    EmployeeID = @EmployeeID,
    EmployeeName = @EmployeeName,
    Event = @Event,
    EmployeeUpdatedID = @EmployeeUpdatedID,
	EmployeeUpdatedName = @EmployeeUpdatedName
WHERE HistoryID = @HistoryID";

        private const string SQL_DELETE_INSPECTION_HISTORIES = "DELETE FROM InspectionHistory where InspectionID = @InspectionID";

        private const string SQL_INSERT_INSPECTIONS = @"
INSERT INTO Inspection(
    InspectionID,
    ExpectedCompletionDate,
    DateCreated,
    Status,
    EstimatedCompletionTime,
    LocationDetails,
    GeneralInspectionNote,
    PropertyID,
    BuildingID,
    EmployeeID_Assigned,
	DateCompleted,
	EmployeeID_Completed,
	DateUpdated,
	TemplateID,
	IanaTimeZoneId,
    AutoCancelDate,
    UnRead
) VALUES (
    @InspectionID,
    @ExpectedCompletionDate,
    @DateCreated,
    @Status,
    @EstimatedCompletionTime,
    @LocationDetails,
    @GeneralInspectionNote,
    @PropertyId,
    @BuildingId,
    @EmployeeID_Assigned,
	@DateCompleted,
	@EmployeeID_Completed,
	@DateUpdated,
	@TemplateID,
	@IanaTimeZoneId,
    @AutoCancelDate,
    @UnRead
)";

        /// <summary>
        /// UnRead is not in this statement, so a pulled update keeps the local read flag set by
        /// MarkAsRead.
        /// </summary>
        private const string SQL_UPDATE_INSPECTIONS = @"
UPDATE Inspection SET
    ExpectedCompletionDate = @ExpectedCompletionDate,
    DateCreated = @DateCreated,
    Status = @Status,
    EstimatedCompletionTime = @EstimatedCompletionTime,
    LocationDetails = @LocationDetails,
    GeneralInspectionNote = @GeneralInspectionNote,
    PropertyId = @PropertyId,
    BuildingId = @BuildingId,
    EmployeeID_Assigned = @EmployeeID_Assigned,
	DateCompleted = @DateCompleted,
	EmployeeID_Completed = @EmployeeID_Completed,
	DateUpdated = @DateUpdated,
	TemplateID = @TemplateID,
	IanaTimeZoneId = @IanaTimeZoneId,
    AutoCancelDate = @AutoCancelDate
WHERE InspectionId = @InspectionID";

        private const string SQL_DELETE_INSPECTIONS = "DELETE FROM Inspection where InspectionID = @InspectionID";

        /// <summary>
        /// Only rows with a negative HistoryId are pushed, so a history saved offline is sent only
        /// if its id from GetNextOfflineIdentifier is below zero. DESC order sends the id nearest
        /// zero first, e.g. -1, then -2, then -3.
        /// </summary>
        private const string SQL_SELECT_HISTORY_SYNC = "SELECT InspectionId, Duration AS DurationInMinutes, HistoryDate, EmployeeId AS HistoryEmployeeId, Event, Notes, HistoryId, WorkStartedDate FROM InspectionHistory WHERE HistoryId < 0 ORDER BY HistoryId DESC";
        private const string SQL_HISTORY_SYNC_COUNT = "SELECT COUNT(*) FROM InspectionHistory WHERE HistoryId < 0";

        private const string SQL_UNREAD_COUNT = "SELECT COUNT(*) FROM Inspection WHERE UnRead = 1";

        public event EventHandler<int> IsNewCountChangedPI;

        public InspectionRepositoryImpl(IHttpService httpService, ICoreRepository coreRepository)
            : base(AppGlobal.DatabaseProvider, AppGlobal.SettingsProvider)
        {
            this.httpService = httpService;
            this.coreRepository = coreRepository;
        }

        public Task<Employees.Api.Models.QueryResult<Inspection>> GetMyIssuedList(IssuedInspectionsListQuery view, CancellationToken token = default(CancellationToken))
        {
            return Task<Employees.Api.Models.QueryResult<Inspection>>.Factory.StartNew(() =>
            {
                var r = new Employees.Api.Models.QueryResult<Inspection>();

                // The count and the page query run in parallel, and the result is returned only
                // after both continuations have filled r. If the token is cancelled, a
                // continuation does not run and WaitAll throws.
                Task.WaitAll(
                    GetIssuedListCount(view.PropertyId ?? 0).ContinueWith(x => { r.Total = x.Result; }, token),
                    GetIssuedListInternal(view).ContinueWith(x => { r.Results = x.Result.ToArray(); }, token));

                return r;
            });
        }

        public async Task<int> GetIssuedListCount(int propertyID, CancellationToken token = default(CancellationToken))
        {
            // Status filtering relies on the numeric order of InspectionStatus. Every status whose
            // value is at or above Cancelled is excluded.
            var sql = SqlSelectBuilder.Create("Inspection i")
                .Join("INNER JOIN Properties p on i.PropertyID = p.PropertyID")
                .Join("INNER JOIN Buildings b on i.BuildingID = b.BuildingID")
                .Select("COUNT(*)")
                .Eq("i.EmployeeID_Assigned", AppGlobal.User.EmployeeID)
                .Lt("i.Status", (int)Mellatra.Model.Inspections.InspectionStatus.Cancelled);

            // A propertyID of zero or below means the count covers all properties.
            if (propertyID > 0)
            {
                sql.Eq("i.PropertyID", propertyID);
            }

            return await DataHelper.ExecuteCountAsync(DB, sql.ToString(), sql.Parameters.ToArray());

        }

        private async Task<IEnumerable<Inspection>> GetIssuedListInternal(IssuedInspectionsListQuery args)
        {
            var sql = SqlSelectBuilder.Create("Inspection i")
                .Join("INNER JOIN Properties p on i.PropertyID = p.PropertyID")
                .Join("INNER JOIN InspectionTemplate it on i.TemplateID = it.TemplateID")
                .Join("INNER JOIN Buildings b on i.BuildingID = b.BuildingID")
                .Select(
                    "i.InspectionId as ID",
                    "it.Name as TemplateName",
                    "it.TemplateID",                  
                    "p.PropertyID",
                    "p.PropertyName",
                    "b.BuildingID",
                    "b.BuildingName",
                    "i.LocationDetails as LocationDetail",
                    "i.ExpectedCompletionDate",
                    "i.Status",
                    "i.GeneralInspectionNote",
                    "i.UnRead",
                    "(SELECT COUNT(DISTINCT it.AreaID) FROM InspectionTask it INNER JOIN Areas a on it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID and a.Floor != '') AS FloorCount",
                    "(SELECT DISTINCT a.Floor FROM InspectionTask it INNER JOIN Areas a on it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID AND a.Floor != '' AND (SELECT COUNT(DISTINCT it.AreaID) FROM InspectionTask it INNER JOIN Areas a on it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID and a.Floor != '') = 1) AS Floor")
                .Lt("i.Status", (int)Mellatra.Model.Inspections.InspectionStatus.Cancelled)
                .Eq("i.EmployeeID_Assigned", AppGlobal.User.EmployeeID)
                .Paginate(args.MaxResults, args.Page);

            if (args.PropertyId > 0)
                sql.Eq("i.PropertyId", args.PropertyId);

            // Sorts are applied in the order given, so the first entry is the primary sort.
            if (!args.Sorts.IsEmpty())
            {
                args.Sorts.ToList().ForEach(x => sql.OrderBy(x));
            }

            return await DataHelper.GetListAsync<Inspection>(sql);
        }

        public async Task<Employees.Api.Models.QueryResult<RequiresCorrectionListVM>> GetRequiresCorrectionTasks(RequiresCorrectionListQuery args)
        {
            // ConvertRequiresCorrectionQuery always returns a string that starts with "?&", so the
            // uri looks like
            // "inspections/requirescorrection/?&maxresults=20&page=1&ShowNonCompletedTasks=true".
            string uri = string.Format("inspections/requirescorrection/{0}&ShowNonCompletedTasks=true", ConvertRequiresCorrectionQuery(args));

            var response = await httpService.Get<Mellatra.Paging.LinqPageableList<RequiresCorrectionListVM>>(uri);
            var r = new Employees.Api.Models.QueryResult<RequiresCorrectionListVM>();
            r.Total = response.TotalItemCount;
            r.Results = response.Items.ToArray();

            return r;
        }

        public async Task<RequiresCorrectionTaskVM> GetRequiresCorrectionTask(int taskId)
        {
            string uri = string.Format("inspections/requirescorrection/{0}", taskId);

            var response = await httpService.Get<RequiresCorrectionTaskVM>(uri);

            return response;
        }

        public Task<Inspection> GetInspection(int inspectionId)
        {
            var sql = GetQuery()
                .Select(
                    "(SELECT COUNT(*) FROM InspectionTask it LEFT OUTER JOIN ScaleDefinition sd on it.ScaleID = sd.ScaleID INNER JOIN Areas a ON it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID AND NOT (sd.ScaleID IS NOT NULL AND sd.Value IS NULL)) AS TotalTasks",
                    "(SELECT COUNT(*) FROM InspectionTask it INNER JOIN ScaleDefinition sd on it.ScaleID = sd.ScaleID INNER JOIN Areas a ON it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID and sd.Value IS NOT NULL) AS CompletedTasks",
                    "(SELECT COUNT(*) FROM InspectionTask it INNER JOIN Areas a ON it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID and it.RequiresCorrection = 1) AS RequiresCorrectionTasks",
                    "(SELECT COUNT(*) FROM InspectionHistory ih WHERE ih.InspectionID = i.InspectionID) AS HistoryCount",
                     "(SELECT COUNT(DISTINCT it.AreaID) FROM InspectionTask it INNER JOIN Areas a on it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID and a.Floor != '') AS FloorCount",
                     "(SELECT COUNT(*) FROM InspectionTask it INNER JOIN ScaleDefinition sd on it.ScaleID = sd.ScaleID INNER JOIN Areas a ON it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID) AS WorkedOnTasks",
                     "(SELECT DISTINCT a.Floor FROM InspectionTask it INNER JOIN Areas a on it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID AND a.Floor != '' AND (SELECT COUNT(DISTINCT it.AreaID) FROM InspectionTask it INNER JOIN Areas a on it.AreaID = a.AreaID WHERE it.InspectionID = i.InspectionID and a.Floor != '') = 1) AS Floor")

                .Eq("i.InspectionID", inspectionId)
                .Lt("i.Status", Model.Inspections.InspectionStatus.Cancelled);

            return DataHelper.GetObjectAsync<Inspection>(
                DB,
                sql.ToString(),
                sql.Parameters.ToArray());
        }

        /// <summary>
        /// When online, the history is saved on the server and a pull refreshes the local copy.
        /// When offline, it is stored locally with an offline id and sent later by ProcessPush.
        /// Only the server result replaces the validation result.
        /// </summary>
        public async Task<SaveResult> SaveInspectionHistory(InspectionHistoryArgs args, bool workStartedDateRequired, bool employeeRequired)
        {

            var result = ValidateHistory(args, workStartedDateRequired, employeeRequired);

            if (result.IsValid)
            {
                if (AppGlobal.IsOnline())
                {
                    var server_result = await SaveRemoteHistory(args);
                    result = server_result.ToCoreResult(null);

                    if (server_result.Success)
                    {
                        // The sync result is ignored. It is null when a pull is already running,
                        // in which case the saved history appears only on the next pull.
                        var syncResult = await SyncAsync(INSPECTION_HASH_KEY);
                    }
                }
                else
                {
                    SaveLocalHistory(args, workStartedDateRequired);
                }

            }

            return result;
        }

        public Task<IEnumerable<InspectionHistoryVM>> GetHistories(int inspectionId)
        {
            var sql = SqlSelectBuilder.Create("InspectionHistory ih")
                .Join("INNER JOIN Inspection i on ih.InspectionId = i.InspectionId")
                .Select("ih.HistoryID as HistoryId",
                    "ih.InspectionID as InspectionId",
                    "ih.Notes",
                    "ih.Duration as DurationInMinutes",
                    "ih.Event",
                    "ih.HistoryDate",
                    "ih.EmployeeID as HistoryEmployeeId",
                    "ih.EmployeeName as HistoryEmployeeName",
                    "ih.EmployeeUpdatedID as EmployeeUpdatedId",
                    "ih.EmployeeUpdatedName as EmployeeUpdatedName")
                .Eq("ih.InspectionId", inspectionId)
                .OrderBy("HistoryDate", true)
                .OrderBy("HistoryId", true);

            return DataHelper.GetListAsync<InspectionHistoryVM>(
                DB,
                sql.ToString(),
                sql.Parameters.ToArray());
        }

        public int TotalTimeSpent(int inspectionId)
        {
            object scalar = DataHelper.ExecuteScalar(
                DB,
                "SELECT SUM(Duration) FROM InspectionHistory WHERE InspectionId = @InspectionID",
                new IDbDataParameter[] { DB.CreateParameter("@InspectionID", inspectionId) });

            // SUM returns NULL when the inspection has no history rows, which reads back as DBNull
            // and is reported as 0 minutes.
            return scalar == DBNull.Value ? 0 : Convert.ToInt32(scalar);
        }

        public async Task<Employees.Api.Client.v2Models.SaveResult> CreateOnDemand(ScheduleCreateArgs args)
        {
            var server = ValidateOnDemandInspection(args);
            if (server.Success)
            {
                server = await httpService.Post<Employees.Api.Client.v2Models.SaveResult>("inspections/schedules/create", args);
                if (server.Success)
                {
                    var syncResult = await SyncAsync(INSPECTION_HASH_KEY);
                }
            }

            return server;
        }


        private void Insert(InspectionSM inspection, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(
                conn,
                SQL_INSERT_INSPECTIONS,
                DB.CreateParameter("@InspectionID", inspection.ID),
                DB.CreateParameter("@ExpectedCompletionDate", inspection.ExpectedCompletionDate.ToString("o")),
                DB.CreateParameter("@DateCreated", inspection.DateCreated.ToString("o")),
                DB.CreateParameter("@Status", (int)inspection.Status),
                DB.CreateParameter("@EstimatedCompletionTime", inspection.EstimatedCompletionTimeInMinutes),
                DB.CreateParameter("@LocationDetails", inspection.LocationDetails),
                DB.CreateParameter("@GeneralInspectionNote", inspection.GeneralInspectionNote),
                DB.CreateParameter("@PropertyId", inspection.PropertyId),
                DB.CreateParameter("@BuildingId", inspection.BuildingId ?? 0),
                DB.CreateParameter("@EmployeeID_Assigned", inspection.EmployeeAssignedId),
                DB.CreateParameter("@DateCompleted", null),
                DB.CreateParameter("@EmployeeID_Completed", inspection.EmployeeCompletedId ?? 0),
                DB.CreateParameter("@DateUpdated", inspection.DateUpdated.ToString("o")),
                DB.CreateParameter("@TemplateID", inspection.TemplateId),
                DB.CreateParameter("@IanaTimeZoneId", inspection.IanaTimeZoneId),
                DB.CreateParameter("@AutoCancelDate", inspection.AutoCancelDate?.ToString("o")),
                DB.CreateParameter("@UnRead", AppGlobal.DataSyncService.IntialSyncRunning ? 0 : 1));

            foreach (var history in inspection.Histories)
            {
                InsertInspectionHistory(history, conn);
            }
        }

        private void Update(InspectionSM inspection, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(
                conn,
                SQL_UPDATE_INSPECTIONS,
                DB.CreateParameter("@InspectionID", inspection.ID),
                DB.CreateParameter("@ExpectedCompletionDate", inspection.ExpectedCompletionDate.ToString("o")),
                DB.CreateParameter("@DateCreated", inspection.DateCreated.ToString("o")),
                DB.CreateParameter("@Status", (int)inspection.Status),
                DB.CreateParameter("@EstimatedCompletionTime", inspection.EstimatedCompletionTimeInMinutes),
                DB.CreateParameter("@LocationDetails", inspection.LocationDetails),
                DB.CreateParameter("@GeneralInspectionNote", inspection.GeneralInspectionNote),
                DB.CreateParameter("@PropertyId", inspection.PropertyId),
                DB.CreateParameter("@BuildingId", inspection.BuildingId??0),
                DB.CreateParameter("@EmployeeID_Assigned", inspection.EmployeeAssignedId),
                DB.CreateParameter("@DateCompleted", inspection.DateCompleted == null ? (string)null : inspection.DateCompleted.Value.ToString("o")),
                DB.CreateParameter("@EmployeeID_Completed", inspection.EmployeeCompletedId ?? 0),
                DB.CreateParameter("@DateUpdated", inspection.DateUpdated.ToString("o")),
                DB.CreateParameter("@TemplateID", inspection.TemplateId),
                DB.CreateParameter("@IanaTimeZoneId", inspection.IanaTimeZoneId),
                DB.CreateParameter("@AutoCancelDate", inspection.AutoCancelDate?.ToString("o")));

            // Every history row of this inspection is dropped and rebuilt from the server's
            // Histories list, so the pulled copy replaces whatever was stored locally for it.
            DeleteInspectionHistory(inspection.ID, conn);

            foreach (var history in inspection.Histories)
            {
                InsertInspectionHistory(history, conn);
            }
        }

        private void Delete(int id, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(
                conn,
                SQL_DELETE_INSPECTIONS,
                DB.CreateParameter("@InspectionID", id));

            DeleteInspectionHistory(id, conn);
        }

        private void InsertInspectionHistory(InspectionHistoryVM history, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(
                conn,
                SQL_INSERT_INSPECTION_HISTORIES,

                DB.CreateParameter("@HistoryID", history.HistoryId),
                DB.CreateParameter("@Notes", history.Notes),
                DB.CreateParameter("@Duration", history.DurationInMinutes),
                DB.CreateParameter("@Event", (int)history.Event),
                DB.CreateParameter("@HistoryDate", history.HistoryDate.ToString("o")),
                DB.CreateParameter("@EmployeeId", history.HistoryEmployeeId ?? 0),
                DB.CreateParameter("@EmployeeName", history.HistoryEmployeeName),
                DB.CreateParameter("@EmployeeUpdatedID", history.EmployeeUpdatedId ?? 0),
                DB.CreateParameter("@EmployeeUpdatedName", history.EmployeeUpdatedName),
                DB.CreateParameter("@InspectionID", history.InspectionId),
                DB.CreateParameter("@WorkStartedDate",
                    history.WorkStartedDate.HasValue ?
                        history.WorkStartedDate.Value.ToString("o") :
                        (string)null)
                );
        }

        private void UpdateInspectionHistory(InspectionHistoryVM history, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(
                conn,
                SQL_UPDATE_INSPECTION_HISTORIES,

                DB.CreateParameter("@HistoryID", history.HistoryId),
                DB.CreateParameter("@Notes", history.Notes),
                DB.CreateParameter("@Duration", history.DurationInMinutes),
                DB.CreateParameter("@Event", (int)history.Event),
                DB.CreateParameter("@HistoryDate", history.HistoryDate.ToString("o")),
                DB.CreateParameter("@EmployeeId", history.HistoryEmployeeId ?? 0),
                DB.CreateParameter("@EmployeeName", history.HistoryEmployeeName),
                DB.CreateParameter("@EmployeeUpdatedID", history.EmployeeUpdatedId ?? 0),
                DB.CreateParameter("@EmployeeUpdatedName", history.EmployeeUpdatedName),
                DB.CreateParameter("@InspectionID", history.InspectionId));
        }

        private void DeleteInspectionHistory(int id, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(
                conn,
                SQL_DELETE_INSPECTION_HISTORIES,
                DB.CreateParameter("@InspectionID", id));
        }

        public Task<int> UnReadCount()
        {
            return DataHelper.ExecuteCountAsync(DB, SQL_UNREAD_COUNT);
        }

        public Task<int> UnreadWorkCountByPropertyId(int propertyID)
        {
            // Unlike the issued list, this count does not filter by status or assigned employee.
            var sql = SqlSelectBuilder.Create("Inspection wo")
                .Select("COUNT(*)")
                .Eq("wo.UnRead", 1);

            if (propertyID > 0)
            {
                sql.Eq("wo.PropertyID", propertyID);
            }

            return DataHelper.ExecuteCountAsync(DB, sql.ToString(), sql.Parameters.ToArray());
        }

        private void OnIsNewCountUpdated(int isNewCount)
        {
            IsNewCountChangedPI?.Invoke(this, isNewCount);
        }

        public Task MarkAsRead(int workOrderId)
        {
            return Task.Factory.StartNew(() =>
            {
                var sql = SqlUpdateBuilder.Create("Inspection")
                    .Set("UnRead", 0)
                    .WhereEq("InspectionID", workOrderId);

                DataHelper.Execute(sql, true);
            });
        }

        public override TimeSpan SyncFrequency => Constants.INSPECTION_SYNC_TIME;

        public override bool CanSync(UserInfo user, bool initialSync)
        {
            // Inspections sync only for users who have the feature shown and available, and at
            // least read-only inspection access.
            return user.ShowPI && user.IsAvailablePI && user.CanViewInspections >= FeatureAccessLevel.ReadOnly;
        }

        public async Task<DataSyncResult<InspectionSM>> ForceSync()
        {
            return await SyncAsync(INSPECTION_HASH_KEY);
        }

        /// <summary>
        /// Each pending history is posted on its own. A row is deleted locally, and counted in
        /// Sent, only after the server accepts it; rejected rows stay and are tried again on the
        /// next push.
        /// </summary>
        public override void ProcessPush(Action<DataSyncEventArgs> callback)
        {
            int success = 0;

            if (isSyncPushRunning)
            {
                Log.Warning("ProcessPush: Push already running");
                return;
            }

            try
            {
                Log.Debug("ProcessPush: Starting push");

                isSyncPushRunning = true;

                DataHelper.GetList<InspectionHistoryVM>(DB, SQL_SELECT_HISTORY_SYNC)
                    .Each(history => SyncInspectionHistory(history, ref success));

                callback(new DataSyncEventArgs
                {
                    Direction = DataSyncDirection.Outgoing,
                    Sent = success,
                    ObjectType = typeof(InspectionHistoryVM)
                });
            }
            finally
            {
                isSyncPushRunning = false;
            }
        }

        public override async Task<int> GetPushSyncCountAsync()
        {
            int syncCount = await DataHelper.ExecuteCountAsync(DB, SQL_HISTORY_SYNC_COUNT);
            return syncCount;
        }

        /// <summary>
        /// Returns null without contacting the server when a pull is already running, so callers
        /// must tolerate a null result. The flag is cleared in finally, even when the request or
        /// the processing throws.
        /// </summary>
        private async Task<DataSyncResult<InspectionSM>> SyncAsync(string hashKey)
        {
            if (isSyncPullRunning)
                return null;

            try
            {
                isSyncPullRunning = true;
                string hash = SettingsProvider.GetValue(hashKey, null);
                DataSyncResult<InspectionSM> result = await httpService.Sync<DataSyncResult<InspectionSM>>("sync/inspections", hash);

                await ProcessPullServerResultAsync(hashKey, result, Insert, Update, Delete);

                return result;
            }
            finally
            {
                isSyncPullRunning = false;
            }
        }

        private DataSyncResult<InspectionSM> Sync(string hash)
        {
            // Blocking form of the sync request, passed to ProcessPullResult, which expects a
            // synchronous delegate.
            return httpService.Sync<DataSyncResult<InspectionSM>>("sync/inspections", hash).WaitResult();
        }

        public override void ProcessPull(Action<DataSyncEventArgs> callback)
        {
            ProcessPullResult(INSPECTION_HASH_KEY, Sync, callback, Insert, Update, Delete);
            // Subscribers receive the unread count after every pull, including pulls that changed
            // nothing.
            OnIsNewCountUpdated(UnReadCount().Result);
            Log.Information("IsNewCountUpdated, PiCount={0}", UnReadCount().Result);
        }

        private async Task<Employees.Api.Client.v2Models.SaveResult> SaveRemoteHistory(InspectionHistoryArgs args)
        {
            return await httpService.Post<Employees.Api.Client.v2Models.SaveResult>(string.Format("inspections/{0}/history/save", args.InspectionId), args);
        }

        private void SaveLocalHistory(InspectionHistoryArgs args, bool workStartedDateRequired)
        {
            DataHelper.UnitOfWork(
                DB,
                x =>
                {
                    // The id comes from the shared offline identifier source. ProcessPush only
                    // picks the row up if that id is negative.
                    var historyId = coreRepository.GetNextOfflineIdentifier();
                    InspectionHistoryVM history = new InspectionHistoryVM
                    {
                        DurationInMinutes = args.DurationInMinutes,
                        HistoryDate = args.HistoryDate.Value,
                        HistoryEmployeeId = args.HistoryEmployeeId,
                        Event = args.Event,
                        InspectionId = args.InspectionId,
                        Notes = args.Notes,
                        HistoryId = historyId,
                        WorkStartedDate = workStartedDateRequired ? args.WorkStartedDate.Value : (DateTimeOffset?)null,
                    };

                    InsertInspectionHistory(history, x);

                    // This runs on the same unit-of-work connection as the history insert, so the
                    // history row and the inspection change are applied together.
                    TryUpdateInspection(x, args);
                },
                IsolationLevel.ReadCommitted);
        }

        private string ConvertRequiresCorrectionQuery(RequiresCorrectionListQuery query)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("&maxresults={0}", query.MaxResults);
            sb.AppendFormat("&page={0}", query.Page);

            if (query.BuildingId.HasValueGt(0)) sb.AppendFormat("&buildingid={0}", query.BuildingId.Value);
            if (query.DateCompletedFrom.HasValueGt(DateTimeExtensions.DefaultDateTime)) sb.AppendFormat("&datecompletedfrom={0}", query.DateCompletedFrom.Value);
            if (query.DateCompletedTo.HasValueGt(DateTimeExtensions.DefaultDateTime)) sb.AppendFormat("&datecompletedto={0}", query.DateCompletedTo);
            if (query.EmployeeAssignedId.HasValueGt(0)) sb.AppendFormat("&employeeassignedid={0}", query.EmployeeAssignedId);
            if (query.LastEvent.HasValue) sb.AppendFormat("&lastevent={0}", query.LastEvent.Value);
            if (query.Priority.HasValue) sb.AppendFormat("&priority={0}", query.Priority.Value);
            if (query.PropertyId.HasValueGt(0)) sb.AppendFormat("&propertyid={0}", query.PropertyId);
            if (query.RequestTypeId.HasValueGt(0)) sb.AppendFormat("&requesttypeid={0}", query.RequestTypeId);
            if (query.ShowOnly.HasValue) sb.AppendFormat("&showonly={0}", query.ShowOnly);

            if (query.Sorts != null && query.Sorts.Any())
            {
                // A list key is repeated once per entry. For example, ["Date", "Name"] becomes
                // "&sorts=Date&sorts=Name".
                var sorts = "&sorts=" + string.Join("&sorts=", query.Sorts);
                sb.Append(sorts);
            }

            if (query.TemplateId.HasValueGt(0)) sb.AppendFormat("&templateid={0}", query.TemplateId.Value);

            // maxresults and page are always appended, so the builder is never empty here and "?"
            // is always prefixed.
            if (sb.Length > 0)
                sb.Insert(0, "?");

            return sb.ToString();
        }

        private SqlSelectBuilder GetQuery()
        {
            // Inner joins drop any inspection whose template, property, assigned employee or
            // building is missing locally. trim removes the separator space when a name part is
            // empty, e.g. "Ann" and "" give "Ann".
            return SqlSelectBuilder.Create("Inspection i")
                .Join(
                    "INNER JOIN InspectionTemplate it on i.TemplateId = it.TemplateId",
                    "INNER JOIN Properties p on i.PropertyID = p.PropertyID",
                    "INNER JOIN Employees e on i.EmployeeID_Assigned = e.EmployeeID",
                    "INNER JOIN Buildings b on i.BuildingId = b.BuildingId")
                .Select("i.InspectionID as ID",
                    "i.TemplateID as TemplateId",
                    "it.Name as TemplateName",
                    "i.Status",
                    "i.ExpectedCompletionDate",
                    "i.IanaTimeZoneId",
                    "i.DateCreated",
                    "i.EstimatedCompletionTime",
                    "b.BuildingId",
                    "b.BuildingName",
                    "p.PropertyId",
                    "p.PropertyName",
                    "i.LocationDetails as LocationDetail",
                    "i.EmployeeID_Assigned as EmployeeAssignedId",
                    "trim(e.FirstName || ' ' || e.LastName) AS EmployeeAssignedName",
                    "i.GeneralInspectionNote",
                    "i.AutoCancelDate",
                    "i.UnRead"
                );
        }

        private SaveResult ValidateHistory(InspectionHistoryArgs args, bool workStartedDateRequired, bool employeeRequired)
        {
            SaveResult result = new SaveResult(args);

            Inspection inspection = GetInspection(args.InspectionId).Result;

            if (employeeRequired && args.HistoryEmployeeId == 0)
                result.AddInvalid("Employee", AppGlobal.Resources.GetString("No_employee_selected"));

            // A duration of zero or below is rejected only for SentToSupervisor and
            // CompleteInspection. Other events may carry no time.
            if ((args.Event == Model.Inspections.HistoryEvent.SentToSupervisor || args.Event == Model.Inspections.HistoryEvent.CompleteInspection) && args.DurationInMinutes <= 0)
                result.AddInvalid("Time Taken", AppGlobal.Resources.GetString("select_a_value_for_time_taken"));

            if (workStartedDateRequired && !args.WorkStartedDate.HasValue)
                result.AddInvalid("Work Started Date", AppGlobal.Resources.GetString("select_a_value_for_Work_Started"));

            // A work start or history date equal to the inspection's creation date is accepted;
            // only earlier dates are rejected.
            if ((workStartedDateRequired && args.WorkStartedDate.HasValue && args.WorkStartedDate.Value < inspection.DateCreated))
                result.AddInvalid("Work Started Date", AppGlobal.Resources.GetString("started_date_inspection_validation"));

            if ((args.HistoryDate.HasValue && args.HistoryDate.Value < inspection.DateCreated))
                result.AddInvalid("History Date", AppGlobal.Resources.GetString("History_date_inspection_validation"));

            // Assigning and completing are refused while offline, so those events reach the server
            // only through the online path.
            if (args.Event == Model.Inspections.HistoryEvent.Assigned && !AppGlobal.IsOnline())
                result.AddInvalid("Assign", AppGlobal.Resources.GetString("Online_assign_inspection_validation"));

            if (args.Event == Model.Inspections.HistoryEvent.CompleteInspection && !AppGlobal.IsOnline())
                result.AddInvalid("Complete", AppGlobal.Resources.GetString("Online_to_complete_error_inspection"));

            return result;
        }

        private void TryUpdateInspection(IDbConnection connection, InspectionHistoryArgs history)
        {
            // Update Inspection based on HistoryEvent.
            switch (history.Event)
            {
                case Model.Inspections.HistoryEvent.Assigned:
                    DataHelper.ExecuteNonQuery(
                        connection,
                        "UPDATE Inspection SET EmployeeID_Assigned = @EmployeeID WHERE InspectionID = @ID",
                        DB.CreateParameter("@ID", history.InspectionId), DB.CreateParameter("@EmployeeID", history.HistoryEmployeeId));
                    break;

                case Model.Inspections.HistoryEvent.CompleteInspection:
                    DataHelper.ExecuteNonQuery(
                        connection,
                        "UPDATE Inspection SET DateCompleted = @Date, EmployeeID_Completed = @EmployeeId WHERE InspectionId = @ID",
                        DB.CreateParameter("@ID", history.InspectionId), DB.CreateParameter("@Date", DateTime.Now), DB.CreateParameter("@EmployeeId", history.HistoryEmployeeId));
                    break;
            }

            // Update the Inspection's status based on HistoryEvent.
            Model.Inspections.InspectionStatus? status = GetStatusForHistoryEvent(history.Event);

            if (status != null)
            {
                DataHelper.ExecuteNonQuery(
                    connection,
                    "UPDATE Inspection SET Status = @Status WHERE InspectionId = @ID",
                    DB.CreateParameter("@ID", history.InspectionId), DB.CreateParameter("@Status", status));
            }
        }

        /// <summary>
        /// Cancel maps to Cancelled, CompleteInspection to ReadyForQA, Assigned to Scheduled and
        /// SentToSupervisor to Incomplete. Any other event returns null.
        /// </summary>
        private static Model.Inspections.InspectionStatus? GetStatusForHistoryEvent(Model.Inspections.HistoryEvent @event)
        {
            switch (@event)
            {
                case Model.Inspections.HistoryEvent.Cancel:
                    return Model.Inspections.InspectionStatus.Cancelled;

                case Model.Inspections.HistoryEvent.CompleteInspection:
                    return Model.Inspections.InspectionStatus.ReadyForQA;

                case Model.Inspections.HistoryEvent.Assigned:
                    return Model.Inspections.InspectionStatus.Scheduled;

                case Model.Inspections.HistoryEvent.SentToSupervisor:
                    return Model.Inspections.InspectionStatus.Incomplete;
            }
            return null;
        }

        private void SyncInspectionHistory(InspectionHistoryVM history, ref int success)
        {
            using (var operation = Log.BeginOperation("SyncHistory ID={HistoryId} InspectionID={InspectionId} Event={Event} Date={Date}", history.HistoryId, history.InspectionId, history.Event, history.HistoryDate))
            {
                var args = new InspectionHistoryArgs
                {
                    DurationInMinutes =history.DurationInMinutes,
                    InspectionId = history.InspectionId,
                    HistoryDate = history.HistoryDate,
                    HistoryEmployeeId = history.HistoryEmployeeId,
                    Event = history.Event,
                    Notes = history.Notes ?? string.Empty,
                };

                if (history.WorkStartedDate.HasValue)
                    args.WorkStartedDate = history.WorkStartedDate;

                var server_result = SaveRemoteHistory(args).WaitResult();

                // Returning here skips operation.Complete(), so SerilogTimings logs the operation
                // as abandoned. It also skips success++, and the local row is kept.
                if (!server_result.Success)
                    return;

                // The server now holds this history, so the offline copy with its negative id is
                // removed. The server's version comes back in the inspection's Histories on a
                // later pull.
                using (var conection = DB.GetConnection(true))
                {
                    DataHelper.ExecuteNonQuery(
                        conection,
                        "DELETE FROM InspectionHistory WHERE HistoryId = @previousId",
                        DB.CreateParameter("@previousId", history.HistoryId));
                }

                operation.Complete();
            }

            success++;
       }

        private Employees.Api.Client.v2Models.SaveResult ValidateOnDemandInspection(ScheduleCreateArgs args)
        {
            Employees.Api.Client.v2Models.SaveResult result = new Employees.Api.Client.v2Models.SaveResult();

            List<SaveResultError> errors = new List<SaveResultError>();

            // Written as !(x > 0) so that, if the property is nullable, a null value also counts
            // as missing.
            if (!(args.TemplateId > 0))
            {
                errors.Add(new SaveResultError()
                {
                    Property = "Template",
                    ErrorMessage = AppGlobal.Resources.GetString("Template_is_required")
                });
            }

            if (!(args.EstimatedCompletionTimeInMinutes > 0))
            {
                errors.Add(new SaveResultError()
                {
                    Property = "Estimated Time",
                    ErrorMessage = AppGlobal.Resources.GetString("Estimated_Time_is_required")
                });
            }

            if (!(args.PropertyId > 0))
            {
                errors.Add(new SaveResultError()
                {
                    Property = "Property",
                    ErrorMessage = AppGlobal.Resources.GetString("Property_is_required")
                });
            }


            if (args.BuildingId <= 0)
            {
                errors.Add(new SaveResultError()
                {
                    Property = "Building",
                    ErrorMessage = AppGlobal.Resources.GetString("Building_is_required")
                });
            }

            if (errors.Any())
            {
                result.Errors = errors.ToArray();
            }

            // Success is true only when no check added an error. Errors stays unset when
            // everything passes.
            result.Success = !errors.Any();

            return result;
        }

    }
}
