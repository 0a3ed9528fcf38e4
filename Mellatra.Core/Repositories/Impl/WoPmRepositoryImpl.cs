/*
 * Keeps a local SQL table of preventive-maintenance work orders in step with a remote service, and
 * answers the app's count, list and missing-value queries from that table. Most reads start from
 * GetDefaultQuery, which joins each order to its area, building, property and assigned employee,
 * and they see only orders with no completion or rejection date. Create, dispatch and action calls
 * validate locally, require the device to be online, call WorkOrderPmService through
 * RemoteFactory, and on success run ProcessPull so the local table catches up. Completing an order
 * only stamps DateCompleted locally; ProcessPush later collects each stamped order's child
 * records, sends them, and deletes the row once the server accepts it. Every pull applies Insert,
 * SyncUpdate and Delete through the base class, then raises IsNewCountChangedPM with the
 * table-wide unread count.
 */
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories.Impl
{
    public class WoPmRepositoryImpl : AbstractOfflineRepository, IWoPmRepository
    {
        /// <summary>
        /// Raised at the end of every ProcessPull with the number of rows whose UnRead flag is 1;
        /// MarkAsRead does not raise it, so listeners see the lower count only after the next pull.
        /// </summary>
        public event EventHandler<int> IsNewCountChangedPM;

        #region Sql

        /// <summary>
        /// Counts unread rows across the whole table, with no property filter and including
        /// completed or rejected orders.
        /// </summary>
        private const string SQL_UNREAD_COUNT = "SELECT COUNT(*) FROM WorkOrderPm WHERE UnRead = 1";

        private const string SQL_DELETE = "DELETE FROM WorkOrderPm WHERE WorkOrderID = @WorkOrderID";

        private const string SQL_INSERT = @"
INSERT INTO WorkOrderPm(
    WorkOrderID,
    Instructions,
    Priority,
    SortID,
    AreaID,
    DateScheduled,
    DisplayID,
    EquipmentID,
    EquipmentAssetCode,
    EquipmentDetail,
    EquipmentMake,
    EquipmentModel,
    EquipmentName,
    EquipmentSerial,
    EquipmentSystem,
    DateInstall,
    InstallCost,
    ReplacementCost,
    EquipmentCondition,
    IsConditionValid,
    EstimatedUsefulLife,
    LastAssessmentComment,
    LastAssessmentDate,
    DateWarrantyExpires,
    AssetCode,
    CheckMissingValues,
    NotifySupervisor,
    Notes,
    DateCompleted,
	EmployeeID_Assigned,
	DateRejected,
	DateDispatched,
	IsImpairment,
	Reason,
    UnRead
)
VALUES (
    @WorkOrderID,
    @Instructions,
    @Priority,
    @SortID,
    @AreaID,
    @DateScheduled,
    @DisplayID,
    @EquipmentID,
    @EquipmentAssetCode,
    @EquipmentDetail,
    @EquipmentMake,
    @EquipmentModel,
    @EquipmentName,
    @EquipmentSerial,
    @EquipmentSystem,
    @DateInstall,
    @InstallCost,
    @ReplacementCost,
    @EquipmentCondition,
    @IsConditionValid,
    @EstimatedUsefulLife,
    @LastAssessmentComment,
    @LastAssessmentDate,
    @DateWarrantyExpires,
    @AssetCode,
    @CheckMissingValues,
    @NotifySupervisor,
    @Notes,
    @DateCompleted,
	@EmployeeIDAssigned,
    @DateRejected,
	@DateDispatched,
	@IsImpairment,
	@Reason,
    @UnRead
)"; 
        #endregion

        /// <summary>
        /// Child-record repositories, read to count missing values and to gather a work order's
        /// children before dispatch or completion; SyncPmRepos also pulls each of them.
        /// </summary>
        private readonly IPmTaskRepository taskRepository;
        private readonly IPmScheduledItemRepository itemRepository;
        private readonly IGaugeReadingRepository gaugeRepository;
        private readonly IAreaRepository areaRepository;
        private readonly IUserRepository userRepository;
        private readonly IFileAttachmentRepository fileAttachmentRepository;
        private readonly IEquipmentAttachmentRespository equipmentRepository;
        private readonly IWoHistoryRepository woHistoryRepository;

        public WoPmRepositoryImpl(
            IDatabaseProvider databaseProvider,
            ISettingsProvider settingsProvider,
            IPmTaskRepository taskRepository,
            IPmScheduledItemRepository itemRepository,
            IGaugeReadingRepository gaugeRepository,
            IAreaRepository areaRepository,
            IUserRepository userRepository,
            IFileAttachmentRepository fileRepository,
            IEquipmentAttachmentRespository equipmentRepository,
            IWoHistoryRepository woHistoryRepository)
            : base(databaseProvider, settingsProvider)
        {
            this.taskRepository = taskRepository;
            this.itemRepository = itemRepository;
            this.gaugeRepository = gaugeRepository;
            this.areaRepository = areaRepository;
            this.userRepository = userRepository;
            this.equipmentRepository = equipmentRepository;
            this.fileAttachmentRepository = fileRepository;
            this.woHistoryRepository = woHistoryRepository;
        }

        /// <summary>
        /// Counts open orders, meaning those with neither DateCompleted nor DateRejected set. When
        /// propertyID is 0 or less, no joins are added and every open order in the table is
        /// counted. A positive id adds the area, building and property joins so the count can be
        /// limited to that property.
        /// </summary>
        public Task<int> GetMyWorkCount(int propertyID, CancellationToken token = default(CancellationToken))
        {
            var sql = SqlSelectBuilder.Create("WorkOrderPm wo")
                .Select("COUNT(*)")
                .IsNull("wo.DateCompleted")
                .IsNull("wo.DateRejected");

            if (propertyID > 0)
            {
                sql.Join("INNER JOIN Areas a ON wo.AreaID = a.AreaID")
                    .Join("INNER JOIN Buildings b ON b.BuildingID = a.BuildingID")
                    .Join("INNER JOIN Properties p ON b.PropertyID = p.PropertyID")
                    .Eq("p.PropertyID", propertyID);
            }


            return DB.ExecuteCountAsync(sql.ToString(), sql.Parameters.ToArray());
        }


        /// <summary>
        /// Table-wide unread count, used by ProcessPull to raise the change event and to log the
        /// count.
        /// </summary>
        public Task<int> UnReadCount()
        {
            return DB.ExecuteCountAsync(SQL_UNREAD_COUNT);
        }

        /// <summary>
        /// Same property filtering as GetMyWorkCount, but it counts unread rows and does not
        /// exclude completed or rejected orders.
        /// </summary>
        public Task<int> UnreadWorkCountByPropertyId(int propertyID)
        {
            var sql = SqlSelectBuilder.Create("WorkOrderPm wo")
                .Select("COUNT(*)")
                .Eq("wo.UnRead", 1);

            if (propertyID > 0)
            {
                sql.Join("INNER JOIN Areas a ON wo.AreaID = a.AreaID")
                    .Join("INNER JOIN Buildings b ON b.BuildingID = a.BuildingID")
                    .Join("INNER JOIN Properties p ON b.PropertyID = p.PropertyID")
                    .Eq("p.PropertyID", propertyID);
            }


            return DB.ExecuteCountAsync(sql.ToString(), sql.Parameters.ToArray());
        }

        /// <summary>
        /// The null check skips raising the event when nothing has subscribed.
        /// </summary>
        void OnIsNewCountUpdated(int isNewCount)
        {
            if (IsNewCountChangedPM != null)
                IsNewCountChangedPM(this, isNewCount);
        }

        /// <summary>
        /// Clears the unread flag for one order on a pool thread; the count event is not raised
        /// here.
        /// </summary>
        public Task MarkAsRead(int workOrderId)
        {
            return Task.Factory.StartNew(() =>
            {
                var workOrderPmSql = SqlUpdateBuilder.Create("WorkOrderPm")
                    .Set("UnRead", 0)
                    .WhereEq("WorkOrderID", workOrderId);

                DataHelper.Execute(workOrderPmSql, true);
            });
        }

        /// <summary>
        /// Adds up four counts for one order: scheduled items in state 0, task lines that report a
        /// missing value, tasks with no charged time, and gauge readings with no value. For
        /// example, 2 pending items, 1 incomplete line, 3 uncharged tasks and 0 empty gauges give
        /// 5. The result is 0 when the order's CheckMissingValues flag is off. If the token is
        /// cancelled, the continuations are cancelled and Task.WaitAll throws instead of returning
        /// a partial sum.
        /// </summary>
        public Task<int> GetMissingValuesCount(int woID, CancellationToken token = default(CancellationToken))
        {
            return Task<int>.Factory.StartNew(() =>
            {   
                // GetByID matches only open orders, so this check applies only to orders that are
                // not completed or rejected.
                var workorder = GetByID(woID).WaitResult();
                var missing = new List<int>();

                if (workorder.CheckMissingValues == false)
                    return 0;

                // History is loaded before the parallel queries because the task continuation
                // reads wohList to total each task's ChargeTime entries.
                var wohList = woHistoryRepository.GetByWorkOrder(woID).WaitResult();

                // The four continuations can run at the same time and List is not thread-safe, so
                // each Add is done under a lock on the list.
                Task.WaitAll(
                    itemRepository.GetByWorkOrder(woID).ContinueWith(x => { lock(missing) {missing.Add(x.Result.Count(y => y.State == 0));} }, token),
                    taskRepository.GetTaskLinesByWorkOrder(woID).ContinueWith(x => {lock(missing) {missing.Add(x.Result.Count(y => y.IsMissingValue()));}}, token),
                    taskRepository.GetByWorkOrder(woID, false).ContinueWith(x => {lock(missing) { missing.Add(x.Result.Count(y => wohList.Where(z => z.WoTaskId == y.ID && z.Event == WoHistoryEvent.ChargeTime).Sum(z => z.TimeTaken) == 0));} }, token),
                    gaugeRepository.GetByWorkOrder(woID).ContinueWith(x => {lock(missing) {missing.Add(x.Result.Count(y => !y.Value.HasValue));}}, token)
                );

                return missing.Sum(x => x);
            }, token);
        }

        /// <summary>
        /// Loads one open order with extra counts of related rows taken by subqueries. FirstTaskId
        /// comes from LIMIT 1 with no ORDER BY, so it is whichever matching PmTasks row the
        /// database returns first. An order that is completed or rejected is not matched by this
        /// query.
        /// </summary>
        public Task<WorkOrderPm> GetByID(int workOrderID, CancellationToken token = default(CancellationToken))
        {
            var sql = GetDefaultQuery()
                .Eq("ID", workOrderID)
                .Select(
                    "(SELECT COUNT(*) FROM EquipmentAttachments ea WHERE ea.EquipmentID = wo.EquipmentID) AS EquipmentAttachmentCount",
                    "(SELECT COUNT(*) FROM PmTasks t WHERE t.WorkOrderID = wo.WorkOrderID) AS TaskCount",
                    "(SELECT COUNT(*) FROM PmScheduledItems i WHERE i.WorkOrderID = wo.WorkOrderID) AS ScheduledItemCount",
                    "(SELECT COUNT(*) FROM GaugeReadings gr WHERE gr.WorkOrderID = wo.WorkOrderID) AS GaugeReadingCount",
                    "(SELECT COUNT(*) FROM FileAttachments fa WHERE fa.WorkOrderID = wo.WorkOrderID) AS AttachmentCount",
                    "(SELECT PmTaskID FROM PmTasks t WHERE t.WorkOrderID = wo.WorkOrderID LIMIT 1) AS FirstTaskId",
                    "(SELECT COUNT(*) FROM WoHistory woh WHERE woh.WorkOrderID = wo.WorkOrderID) AS HistoryCount"
                )
                .IsNull("DateCompleted")
                .IsNull("DateRejected");


            return DB.GetObjectAsync<WorkOrderPm>(sql.ToString(), sql.Parameters.ToArray());
        }

        /// <summary>
        /// Runs the count and the page query at the same time. Total covers every open order for
        /// the property, while Results holds only the requested page, so the two differ once there
        /// is more than one page.
        /// </summary>
        public Task<QueryResult<WorkOrderPm>> GetMyWorkList(WoListSearchView view, CancellationToken token = default(CancellationToken))
        {
            return Task<QueryResult<WorkOrderPm>>.Factory.StartNew(() =>
            {
                var result = new QueryResult<WorkOrderPm>();
                
                Task.WaitAll(
                    GetMyWorkCount(view.PropertyID).ContinueWith(x => result.Total = x.Result, token),
                    GetMyWorkListInternal(view).ContinueWith(x => result.Results = x.Result.ToArray(), token)
                );

                return result;
            });
        }


        /// <summary>
        /// Collects every validation failure rather than stopping at the first one. The checks are
        /// notes longer than 500 characters, being offline, and an impairment task whose status is
        /// NotStarted or Started. Any other impairment status, or none at all, lets completion go
        /// ahead.
        /// </summary>
        public Task<SaveResult> Complete(int woID, bool notifySupervisor, string notes)
        {
            return Task.Factory.StartNew(() =>
            {
                SaveResult r = new SaveResult();

                if (notes != null && notes.Length > 500)
                    r.AddInvalid("Notes", AppGlobal.Resources.GetString("Notes_max_validation"));

                if (!AppGlobal.IsOnline())
                    r.AddInvalid("Online", AppGlobal.Resources.GetString("PM_Complete_Offlive_Validation"));


                var impairmentTaskStatus = Data.PmTasks.GetUpdatedImpairmentTaskStatusByWorkOrder(woID).WaitResult();

                if (impairmentTaskStatus?.Status != null)
                {
                    switch (impairmentTaskStatus.Status)
                    {
                        case ImpairmentStatus.NotStarted:
                            r.AddInvalid("Impairment",
                                AppGlobal.Resources.GetString("Impairment_complete_validation_notStarted"));
                            break;
                        case ImpairmentStatus.Started:
                            r.AddInvalid("Impairment",
                                AppGlobal.Resources.GetString("Impairment_complete_validation_started"));
                            break;
                    }
                }


                // Setting DateCompleted is what queues the order for ProcessPush, which selects
                // rows where it is not null. It also drops the order from GetByID and the work
                // list at once, before the server has seen it.
                if (r.IsValid)
                {
                    var sql = SqlUpdateBuilder.Create("WorkOrderPm")
                        .Set("NotifySupervisor", notifySupervisor)
                        .Set("Notes", notes)
                        .Set("DateCompleted", DateTime.Now)
                        .WhereEq("WorkOrderID", woID);

                        DB.ExecuteNonQuery(sql.ToString(), sql.GetSqlParameters().ToArray());
                }

                return r;
            });
        }

        /// <summary>
        /// Maps each remote trade's Description into the Name of a GenericListView and blocks a
        /// pool thread while the remote call runs.
        /// </summary>
        public Task<IEnumerable<GenericListView>> GetTrades()
        {
            return Task<IEnumerable<GenericListView>>.Factory.StartNew(() => RemoteFactory.Create<WorkOrderPmService>().GetTrades().WaitResult().Select(x => new GenericListView
            {
                ID = x.ID,
                Name = x.Description
            }));
        }


        /// <summary>
        /// Same mapping as GetTrades, for the equipment of one building.
        /// </summary>
        public Task<IEnumerable<GenericListView>> GetEquipments(int buildingId)
        {
            return Task<IEnumerable<GenericListView>>.Factory.StartNew(() => RemoteFactory.Create<WorkOrderPmService>().GetEquipments(buildingId).WaitResult().Select(x => new GenericListView
            {
                ID = x.ID,
                Name = x.Description
            }));
        }

        /// <summary>
        /// Returns the remote task directly, with no thread-pool wrapper or mapping.
        /// </summary>
        public Task<AssetCodeSearchResult> GetEquipmentsForAssetTag(string assetTag)
        {
            return RemoteFactory.Create<WorkOrderPmService>().GetEquipmentForAssetTag(assetTag);
        }

        /// <summary>
        /// With the defaults, the search is sent with building 0 and empty floor and suite values
        /// exactly as given.
        /// </summary>
        public Task<EquipmentSearchResult> SearchEquipments(int propertyId, int buildngId = 0, string floor = "", string suit = "")
        {
            var arg = new EquipmentSearchParameters { PropertyId = propertyId, BuildingId = buildngId, Floor = floor, Suite = suit };
            return RemoteFactory.Create<WorkOrderPmService>().SearchEquipments(arg);

        }

        public Task<Mellatra.Employees.Api.Models.Equipment> GetEquipmentById(int equipmentId)
        {
            return Task<Mellatra.Employees.Api.Models.Equipment>.Factory.StartNew(() =>

                RemoteFactory.Create<WorkOrderPmService>().GetEquipmentById(equipmentId).WaitResult()
            );
        }


        public Task<IEnumerable<EquipmentReference>> GetReferences(int woId)
        {
            return Task<IEnumerable<EquipmentReference>>.Factory.StartNew(() =>
                 RemoteFactory.Create<WorkOrderPmService>().GetEquipmentReferences(woId).WaitResult()
             );
        }


        /// <summary>
        /// Validate gathers every failure first; Persist runs only when all checks pass, and it may
        /// still add a failure if the server save does not return an id.
        /// </summary>
        public Task<SaveResult> Create(WorkOrderPm wo, params FileAttachment[] attachments)
        {
            return Task<SaveResult>.Factory.StartNew(() =>
            {
                var result = Validate(wo);

                if (result.IsValid)
                {
                    Persist(result, wo, attachments);
                }

                return result;
            });
        }

        /// <summary>
        /// The pull is attached as a continuation that runs only on success. The caller gets the
        /// original task, so awaiting it does not wait for the local table to be refreshed.
        /// </summary>
        public Task<Mellatra.Employees.Api.Models.SaveResult> GenerateRealWorkOrder(int scheduleId, DateTime dateSchedule)
        {
            var task = Task<Mellatra.Employees.Api.Models.SaveResult>.Factory.StartNew(
                () => RemoteFactory.Create<VirtualWorkOrderService>().GenerateRealWorkOrder(scheduleId, dateSchedule).WaitResult()
            );         task.ContinueWith(arg =>
            {
                if(arg.Result.Success)
                {
                    ProcessPull();
                }
            });
            return task;
        }

        /// <summary>
        /// Sends the device's current child records (tasks, task lines, scheduled items and gauge
        /// readings) to the server before asking it to assign the order. Each step runs only if the
        /// step before it succeeded, and the returned result belongs to the last step that ran. A
        /// pull follows only when the assignment itself succeeds.
        /// </summary>
        public async Task<SaveResult> AssignDispatch(DispatchArgs args)
        {
            var result = new SaveResult(args);

            if (args.EmployeeID <= 0)
                result.AddInvalid("Employee", AppGlobal.Resources.GetString("Employee_is_required"));

            if (!AppGlobal.IsOnline())
                result.AddInvalid("Online", AppGlobal.Resources.GetString("Assign_a_workorder_online_error"));

            if (result.IsValid)
            {
                var wo = RetrieveAllChildren(args.WorkOrderID);
                result = await RemoteFactory.Create<WorkOrderPmService>().UpdateChildren(wo).ToCoreResult();

                if (result.IsValid)
                {
                    result = await RemoteFactory.Create<WorkOrderPmService>().AssignDispatch(args).ToCoreResult();

                    if (result.IsValid)
                        ProcessPull();
                }
            }

            return result;
        }

        /// <summary>
        /// Same sequence as AssignDispatch (upload children, then assign, then pull), but it calls
        /// the service's AssignWODispatch endpoint.
        /// </summary>
        public async Task<SaveResult> AssignWODispatch(DispatchArgs args)
        {
            var result = new SaveResult(args);

            if (args.EmployeeID <= 0)
                result.AddInvalid("Employee", AppGlobal.Resources.GetString("Employee_is_required"));

            if (!AppGlobal.IsOnline())
                result.AddInvalid("Online", AppGlobal.Resources.GetString("Assign_a_workorder_online_error"));

            if (result.IsValid)
            {
                var wo = RetrieveAllChildren(args.WorkOrderID);
                result = await RemoteFactory.Create<WorkOrderPmService>().UpdateChildren(wo).ToCoreResult();

                if (result.IsValid)
                {
                    result = await RemoteFactory.Create<WorkOrderPmService>().AssignWODispatch(args).ToCoreResult();

                    if (result.IsValid)
                        ProcessPull();
                }
            }

            return result;
        }

        /// <summary>
        /// Notes are limited to 2048 characters here, against 500 in Complete. On server success
        /// the row is patched locally first and then pulled, so an assign or reject is already
        /// reflected before the pull has finished.
        /// </summary>
        public async Task<SaveResult> SaveAction(WoPmActionArgs args)
        {
            var result = new SaveResult(args);

            if (!string.IsNullOrEmpty(args.Notes) && args.Notes.Length > 2048)
                result.AddInvalid("Notes", AppGlobal.Resources.GetString("Notes_max_length_validation"));

            if (args.EmployeeId <= 0)
                result.AddInvalid("Employee", AppGlobal.Resources.GetString("Employee_is_required"));

            if (!AppGlobal.IsOnline())
                result.AddInvalid("Online", AppGlobal.Resources.GetString("online_to_perform_action"));


            if (result.IsValid)
            {

                result = await RemoteFactory.Create<WorkOrderPmService>().SaveAction(args).ToCoreResult();

                if(result.IsValid)
                {
                    TryUpdateWorkOrder(args);
                    ProcessPull();
                }
            }

            return result;
        }

        /// <summary>
        /// Only Assign and Reject change the local row; any other event is left for the pull to
        /// bring in. A reject stamps DateRejected with the local time, which removes the order from
        /// the open-order counts and lists.
        /// </summary>
        private void TryUpdateWorkOrder(WoPmActionArgs args)
        {
            using (var conn = DB.GetConnection(true))
            {
                switch (args.Event)
                {
                    case WoHistoryEvent.Assign:
                        DataHelper.ExecuteNonQuery(conn, "UPDATE WorkOrderPm SET EmployeeID_Assigned = @EmployeeID WHERE WorkOrderID = @WorkOrderId", DB.CreateParameter("@EmployeeID", args.EmployeeId), DB.CreateParameter("@WorkOrderId", args.WorkOrderId));
                        break;
                    case WoHistoryEvent.Reject:
                        DataHelper.ExecuteNonQuery(conn, "UPDATE WorkOrderPm SET DateRejected = @DateRejected WHERE WorkOrderID = @WorkOrderId", DB.CreateParameter("@DateRejected", DateTime.Now), DB.CreateParameter("@WorkOrderId", args.WorkOrderId));
                        break;
                }
            }



        }

        /// <summary>
        /// ShouldUnReject has to run before Update, because Update overwrites DateDispatched with
        /// the server's value. For example, if the stored date is 09:00 and the incoming one is
        /// 10:00, the order was dispatched again and its local rejection is cleared. Columns that
        /// Update does not write, such as DateCompleted, Notes and UnRead, keep their local values
        /// through a sync.
        /// </summary>
        private void SyncUpdate(WorkOrderPm wo, IDbConnection conn)
        {
            userRepository.AddOrUpdatePools(wo.EmployeeAssignedID);
            var unReject = ShouldUnReject(conn, wo.ID, wo.DateDispatched);
            Update(wo, conn);

            if (unReject)
            {
                DataHelper.ExecuteNonQuery(conn, "UPDATE WorkOrderPm SET DateRejected = NULL WHERE WorkOrderID = @WorkOrderID", DB.CreateParameter("@WorkOrderID", wo.ID));
            }

        }


        /// <summary>
        /// The p.PropertyID filter relies on the property join added by GetDefaultQuery. Sorts are
        /// applied in the order they are listed, so the first one is the primary order, and paging
        /// is applied last.
        /// </summary>
        private Task<IEnumerable<WorkOrderPm>> GetMyWorkListInternal(WoListSearchView view)
        {
            var sql = GetDefaultQuery()
                .Select(
                    "(SELECT COUNT(*) FROM EquipmentAttachments ea WHERE ea.EquipmentID = wo.EquipmentID) AS EquipmentAttachmentCount",
                    "(SELECT COUNT(*) FROM FileAttachments fa WHERE fa.WorkOrderID = wo.WorkOrderID) AS AttachmentCount"
                )
                .IsNull("DateCompleted")
                .IsNull("DateRejected");

            if (view.PropertyID > 0)
            {
                sql.Eq("p.PropertyID", view.PropertyID);
            }

            if (!view.Sorts.IsEmpty())
            {
                view.Sorts.ToList().ForEach(x => sql.OrderBy(x.Column, x.IsDescending));
            }


            sql.Paginate(view.MaxResults, view.Page);


            return DataHelper.GetListAsync<WorkOrderPm>(sql);
        }


        /// <summary>
        /// A new row starts with no notes, no completion or rejection date, and NotifySupervisor
        /// false, and a null SortID is stored as an empty string. UnRead is 0 while the initial
        /// sync is running, so the first download does not mark every order as new; later inserts
        /// are marked unread.
        /// </summary>
        private void Insert(WorkOrderPm wo, IDbConnection conn)
        {
            userRepository.AddOrUpdatePools(wo.EmployeeAssignedID);


            DataHelper.ExecuteNonQuery(conn,
                SQL_INSERT,
                DB.CreateParameter("@WorkOrderID", wo.ID),
                DB.CreateParameter("@Instructions", wo.Instructions),
                DB.CreateParameter("@Priority", wo.Priority),
                DB.CreateParameter("@SortID", wo.SortID ?? string.Empty),
                DB.CreateParameter("@AreaID", wo.AreaID),
                DB.CreateParameter("@DateScheduled", wo.DateScheduled),
                DB.CreateParameter("@DisplayID", wo.DisplayID),
                DB.CreateParameter("@EquipmentID", wo.EquipmentID),
                DB.CreateParameter("@EquipmentAssetCode", wo.EquipmentAssetCode),
                DB.CreateParameter("@EquipmentDetail", wo.EquipmentDetail),
                DB.CreateParameter("@EquipmentMake", wo.EquipmentMake),
                DB.CreateParameter("@EquipmentModel", wo.EquipmentModel),
                DB.CreateParameter("@EquipmentName", wo.EquipmentName),
                DB.CreateParameter("@EquipmentSerial", wo.EquipmentSerial),
                DB.CreateParameter("@EquipmentSystem", wo.EquipmentSystem),
                DB.CreateParameter("@DateInstall", wo.DateInstall),
                DB.CreateParameter("@InstallCost", wo.InstallCost),
                DB.CreateParameter("@ReplacementCost", wo.ReplacementCost),
                DB.CreateParameter("@EquipmentCondition", wo.EquipmentCondition),
                DB.CreateParameter("@IsConditionValid", wo.IsConditionValid),
                DB.CreateParameter("@EstimatedUsefulLife", wo.EstimatedUsefulLife),
                DB.CreateParameter("@LastAssessmentComment", wo.LastAssessmentComment),
                DB.CreateParameter("@LastAssessmentDate", wo.LastAssessmentDate),
                DB.CreateParameter("@DateWarrantyExpires", wo.DateWarrantyExpires),
                DB.CreateParameter("@AssetCode", wo.AssetCode),
                DB.CreateParameter("@CheckMissingValues", wo.CheckMissingValues),
                DB.CreateParameter("@EmployeeIDAssigned", wo.EmployeeAssignedID),
                DB.CreateParameter("@NotifySupervisor", false),
                DB.CreateParameter("@Notes", string.Empty),
                DB.CreateParameter("@DateCompleted", null),
                DB.CreateParameter("@DateRejected", null),
                DB.CreateParameter("@DateDispatched", wo.DateDispatched),
                DB.CreateParameter("@IsImpairment", wo.IsImpairment),
                DB.CreateParameter("@Reason", wo.Reason),
                DB.CreateParameter("@UnRead",  AppGlobal.DataSyncService.IntialSyncRunning ? 0 : 1)
            );
        }

        /// <summary>
        /// Removes the local row only; child records kept by the other repositories are not touched
        /// here.
        /// </summary>
        private void Delete(int workOrderID, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE, DB.CreateParameter("@WorkOrderID", workOrderID));
        }

        /// <summary>
        /// Rewrites the server-owned columns of an existing row on the connection the sync passes
        /// in. EquipmentID, UnRead, Notes, NotifySupervisor, DateCompleted and DateRejected are not
        /// in the list, so their stored values stay as they are.
        /// </summary>
        private void Update(WorkOrderPm wo, IDbConnection conn)
        {
            var sql = SqlUpdateBuilder.Create("WorkOrderPm")
                .Set("Instructions", wo.Instructions)
                .Set("Priority", wo.Priority)
                .Set("SortID", wo.SortID)
                .Set("AreaID", wo.AreaID)
                .Set("DateScheduled", wo.DateScheduled)
                .Set("DisplayID", wo.DisplayID)
                .Set("EquipmentAssetCode", wo.EquipmentAssetCode)
                .Set("EquipmentDetail", wo.EquipmentDetail)
                .Set("EquipmentMake", wo.EquipmentMake)
                .Set("EquipmentModel", wo.EquipmentModel)
                .Set("EquipmentName", wo.EquipmentName)
                .Set("EquipmentSerial", wo.EquipmentSerial)
                .Set("EquipmentSystem", wo.EquipmentSystem)
                .Set("DateInstall", wo.DateInstall)
                .Set("InstallCost", wo.InstallCost)
                .Set("ReplacementCost", wo.ReplacementCost)
                .Set("EquipmentCondition", wo.EquipmentCondition)
                .Set("IsConditionValid", wo.IsConditionValid)
                .Set("EstimatedUsefulLife", wo.EstimatedUsefulLife)
                .Set("LastAssessmentComment", wo.LastAssessmentComment)
                .Set("LastAssessmentDate", wo.LastAssessmentDate)
                .Set("DateWarrantyExpires", wo.DateWarrantyExpires)
                .Set("AssetCode", wo.AssetCode)
                .Set("CheckMissingValues", wo.CheckMissingValues)
                .Set("EmployeeID_Assigned", wo.EmployeeAssignedID)
                .Set("DateDispatched", wo.DateDispatched)
                .Set("IsImpairment", wo.IsImpairment)
                .Set("Reason", wo.Reason)
                .WhereEq("WorkOrderID", wo.ID);

            DataHelper.Execute(sql, conn);
        }

        /// <summary>
        /// The inner joins mean an order whose area, building or property row is missing locally is
        /// never returned by GetByID or the work list. The left join to Employees keeps unassigned
        /// orders, with the employee columns null.
        /// </summary>
        private static SqlSelectBuilder GetDefaultQuery()
        {
            return SqlSelectBuilder.Create("WorkOrderPm wo")
                .Join("INNER JOIN Areas a ON wo.AreaID = a.AreaID")
                .Join("INNER JOIN Buildings b ON a.BuildingID = b.BuildingID")
                .Join("INNER JOIN Properties p ON b.PropertyID = p.PropertyID")
                .Join("LEFT JOIN Employees e ON wo.EmployeeID_Assigned = e.EmployeeID")
                .Select(
                    "wo.WorkOrderID as ID",
                    "wo.SortID",
                    "wo.DisplayID",
                    "wo.Instructions",
                    "wo.Priority",
                    "wo.DateScheduled",
                    "wo.EquipmentID",
                    "wo.EquipmentName",
                    "wo.EquipmentSystem",
                    "wo.EquipmentAssetCode",
                    "wo.EquipmentDetail",
                    "wo.EquipmentMake",
                    "wo.EquipmentModel",
                    "wo.EquipmentSerial",
                    "wo.DateInstall",
                    "wo.InstallCost",
                    "wo.ReplacementCost",
                    "wo.EquipmentCondition",
                    "wo.IsConditionValid",
                    "wo.EstimatedUsefulLife",
                    "wo.LastAssessmentComment",
                    "wo.LastAssessmentDate",
                    "wo.DateWarrantyExpires",
                    "wo.AssetCode",
                    "wo.EquipmentSerial",
                    "wo.CheckMissingValues",
                    "wo.DateDispatched",
                    "wo.IsImpairment",
                    "wo.Reason",
                    "wo.UnRead",
                    "p.PropertyID",
                    "p.PropertyName",
                    "b.BuildingID",
                    "b.BuildingName",
                    "a.AreaID",
                    "a.Floor",
                    "a.Suite",
                    "e.IsPool AS IsAssignedToPool",
                    "e.EmployeeID as EmployeeAssignedID",
                    "e.FirstName as EmployeeAssignedFirstName",
                    "e.LastName as EmployeeAssignedLastName"
                );

        }


        /// <summary>
        /// Checks the order before it is sent to the server and records every failure. Title must
        /// be non-empty and at most 50 characters, so 51 characters fails with the max-length
        /// message. Null instructions are accepted, but more than 2000 characters fails. Property,
        /// building, equipment, trade, estimated minutes and priority must all be positive.
        /// </summary>
        private SaveResult Validate(WorkOrderPm wo)
        {
            var r = new SaveResult(wo);

            if (!AppGlobal.User.ShowPM)
                r.AddInvalid("EmployeeID", AppGlobal.Resources.GetString("Create_pm_permission_error"));

            if (!AppGlobal.IsOnline())
                r.AddInvalid("Online", AppGlobal.Resources.GetString("Create_wordorder_online_error"));

            if (wo.Title.IsEmpty())
            {
                r.AddInvalid("Task", AppGlobal.Resources.GetString("Taskname_error"));
            }
            else if (wo.Title.Length > 50)
            {
                r.AddInvalid("Task", AppGlobal.Resources.GetString("Taskname_max_length_validation"));

            }

            if (wo.Instructions != null && wo.Instructions.Length > 2000)
            {
                r.AddInvalid("Instructions", AppGlobal.Resources.GetString("Instructions_max_length_validation"));

            }

            if (wo.PropertyID <= 0)
                r.AddInvalid("PropertyID", AppGlobal.Resources.GetString("Property_is_required"));

            if (wo.BuildingID <= 0)
                r.AddInvalid("BuildingID", AppGlobal.Resources.GetString("Building_is_required"));

            if (wo.EquipmentID <= 0)
                r.AddInvalid("EquipmentID", AppGlobal.Resources.GetString("Equipment_is_required"));

            if (wo.TradeID <= 0)
                r.AddInvalid("TradeID", AppGlobal.Resources.GetString("Trade_is_required"));

            if (wo.MinutesEstimated <= 0)
                r.AddInvalid("EstimatedTime", AppGlobal.Resources.GetString("Estimated_Time_is_required"));

            if (wo.Priority <= 0)
                r.AddInvalid("Priority", AppGlobal.Resources.GetString("Priority_is_required"));

            return r;
        }

        /// <summary>
        /// Blocks until the server save finishes; a null result or an id of 0 is recorded as a
        /// failure. On success, each attachment gets the new id and is created with Module.TR. A
        /// failed attachment throws inside the continuation, and Wait rethrows it as an
        /// AggregateException, which faults the task returned by Create.
        /// </summary>
        private void Persist(SaveResult r, WorkOrderPm wo, params FileAttachment[] attachments)
        {
            RemoteFactory.Create<WorkOrderPmService>().Save(wo).ContinueWith(task =>
            {
                if (task.Result == null || task.Result.ID == 0)
                {
                    r.AddInvalid("WorkOrderID", AppGlobal.Resources.GetString("ErrorConnectingPeltatix"));
                }
                else
                {
                    wo.ID = task.Result.ID;

                    attachments.Each(att =>
                    {
                        att.WorkOrderID = wo.ID;
                        var result = fileAttachmentRepository.Create(att, Module.TR).WaitResult();
                        if (result.IsValid == false)
                            throw new System.ApplicationException(AppGlobal.Resources.GetString("Save_file_attachment_for_workorder_error"));
                    });
                }
            }).Wait();

            // The local pull runs only when the new order is assigned to the current user or to
            // one of the user's pools; otherwise no pull is run.
            if (r.IsValid)
            {
                if (wo.EmployeeAssignedID == AppGlobal.User.EmployeeID || AppGlobal.User.Pools.Any(x => x == wo.EmployeeAssignedID))
                {
                    SyncPmRepos();
                }


            }
        }
        /// <summary>
        /// Pulls attachments, tasks, gauges, scheduled items and equipment attachments one after
        /// another, and this repository last, so the order row is refreshed after its children.
        /// </summary>
        void SyncPmRepos()
        {
            AbstractOfflineRepository[] pmAllRepos =
            {
                fileAttachmentRepository as AbstractOfflineRepository, taskRepository as AbstractOfflineRepository,
                gaugeRepository as AbstractOfflineRepository, itemRepository as AbstractOfflineRepository,
                equipmentRepository as AbstractOfflineRepository, this
            };

            foreach (AbstractOfflineRepository repos in pmAllRepos)
            {
                repos.ProcessPull();
            }
        }

        /// <summary>
        /// Loads the four child collections in parallel for an upload before a dispatch. Tasks are
        /// read with false here, where SyncWorkOrderToServer passes true.
        /// </summary>
        private WoPmUpdate RetrieveAllChildren(int workorderId)
        {
            var wo = new WoPmUpdate() { WorkOrderID = workorderId };

            Task.WaitAll(
                taskRepository.GetTaskLinesByWorkOrder(wo.WorkOrderID).ContinueWith(x => wo.TaskLines = x.Result.ToArray()),
                taskRepository.GetByWorkOrder(wo.WorkOrderID, false).ContinueWith(x => wo.Tasks = x.Result.ToArray()),
                itemRepository.GetByWorkOrder(wo.WorkOrderID).ContinueWith(x => wo.ScheduledItems = x.Result.ToArray()),
                gaugeRepository.GetByWorkOrder(wo.WorkOrderID).ContinueWith(x => wo.GaugeReadings = x.Result.ToArray())
            );

            return wo;
        }

        #region Sync Stuff
        /// <summary>
        /// How often the sync scheduler runs this repository, taken from a shared constant.
        /// </summary>
        public override TimeSpan SyncFrequency
        {
            get
            {
                return Constants.WO_PM_SYNC_TIME;
            }
        }
        /// <summary>
        /// Sends each locally completed order on its own. An exception is logged and that row is
        /// left in the table, so the next push tries it again. Sent counts calls that return
        /// without throwing, which includes an order the server answers as unsuccessful.
        /// </summary>
        public override void ProcessPush(Action<DataSyncEventArgs> callback)
        {
            var service = RemoteFactory.Create<WorkOrderPmService>();
            var sent = 0;

            DataHelper.GetList<WoPmComplete>(
                DB,
                "SELECT WorkOrderID, Notes, NotifySupervisor, DateCompleted FROM WorkOrderPm WHERE DateCompleted IS NOT NULL"
            ).Each(wo =>
            {
                try
                {
                    SyncWorkOrderToServer(service, wo);
                    sent++;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Could not sync WO PM {WorkOrderId}", wo.WorkOrderID);
                }
            }
          );

            callback(new DataSyncEventArgs
            {
                ObjectType = typeof(WorkOrderPm),
                Direction = DataSyncDirection.Outgoing,
                Sent = sent
            });
        }

        /// <summary>
        /// Only users with the PM flag sync this repository; the initialSync argument is not used.
        /// </summary>
        public override bool CanSync(UserInfo user, bool initialSync)
        {
            return user.ShowPM;
        }

        /// <summary>
        /// Hands the hash key, the remote Sync call and the three row callbacks to the base class's
        /// ProcessPullResult, which decides which rows to insert, update or delete. Afterwards the
        /// unread count is queried twice, once for the event and once for the log, so the two can
        /// differ if a write lands in between.
        /// </summary>
        public override void ProcessPull(Action<DataSyncEventArgs> callback = null)
        {
            ProcessPullResult(
                "HashPmWorkOrders",
                 RemoteFactory.Create<WorkOrderPmService>().Sync,
                 callback,
                 Insert,
                 SyncUpdate,
                 Delete
             );
            OnIsNewCountUpdated(UnReadCount().Result);
            Log.Information("IsNewCountUpdated, PmCount={0}", UnReadCount().Result);
        }



        /// <summary>
        /// Attaches every child record to the completion payload, sends it, and deletes the local
        /// row only when the server reports success. An unsuccessful answer is logged and the row
        /// is kept, so the next push sends it again.
        /// </summary>
        private void SyncWorkOrderToServer(WorkOrderPmService service, WoPmComplete wo)
        {
            Task.WaitAll(
                taskRepository.GetTaskLinesByWorkOrder(wo.WorkOrderID).ContinueWith(x => wo.TaskLines = x.Result.ToArray()),
                taskRepository.GetByWorkOrder(wo.WorkOrderID, true).ContinueWith(x => wo.Tasks = x.Result.ToArray()),
                itemRepository.GetByWorkOrder(wo.WorkOrderID).ContinueWith(x => wo.ScheduledItems = x.Result.ToArray()),
                gaugeRepository.GetByWorkOrder(wo.WorkOrderID).ContinueWith(x => wo.GaugeReadings = x.Result.ToArray())
            );



            var result = service.Complete(wo).WaitResult();

            if (!result.Success)
            {
                Log.Error("PM WO complete {0} returned unsuccessful", wo.WorkOrderID);
                return;
            }

            using (var conn = DB.GetConnection(true))
            {
                Delete(wo.WorkOrderID, conn);
            }
        }

        /// <summary>
        /// Returns true only when the stored DateDispatched is strictly earlier than the incoming
        /// one. A stored null returns false, and an equal time leaves the rejection in place.
        /// </summary>
        private bool ShouldUnReject(IDbConnection conn, int woid, DateTime dateDispatched)
        {
            var ret = DataHelper.ExecuteScalar(conn, "SELECT DateDispatched FROM WorkOrderPm WHERE WorkOrderId = @WorkOrderID", DB.CreateParameter("@WorkOrderID", woid));

            if (ret == DBNull.Value) return false;
            return (DateTime)ret < dateDispatched;
        }
        #endregion
    }
}
