/*
 * Stores and reads work order history entries, choosing on each call between a remote
 * WoHistoryService and the local database. Reads go to the server only when the work order is not
 * held locally and the app is online; otherwise they query the local WoHistory table. Save
 * validates an entry, then sends it to the server when online or inserts it locally when offline,
 * and in both cases applies the event's side effects to WorkOrderTr. The sync overrides push local
 * rows with negative IDs to the server, delete each once accepted, and pull server changes through
 * the same Insert, Update and Delete helpers.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;
using Serilog;
using SerilogTimings.Extensions;

#endregion

namespace Mellatra.Core.Repositories.Impl
{
    public class WoHistoryRepositoryImpl : AbstractOfflineRepository, IWoHistoryRepository
    {
        #region Fields

        /// <summary>
        /// Answers whether a work order is held locally (TR or PM), and supplies the identifier for
        /// entries saved offline.
        /// </summary>
        private readonly ICoreRepository coreRepository;

        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless form wires itself to the global database and settings providers and to the
        /// shared core repository in Data.Core.
        /// </summary>
        public WoHistoryRepositoryImpl()
            : base(AppGlobal.DatabaseProvider, AppGlobal.SettingsProvider)
        {
            coreRepository = Data.Core;
        }

        /// <summary>
        /// Takes every dependency explicitly, so the repository can be built against another
        /// database, settings source or core repository.
        /// </summary>
        public WoHistoryRepositoryImpl(IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider,
            ICoreRepository coreRepository) : base(databaseProvider, settingsProvider)
        {
            this.coreRepository = coreRepository;
        }

        #endregion

        #region IWoHistoryRepository

        public async Task<decimal> GetTotalTimeTakenForWorkOrder(int workOrderID)
        {
            // A work order counts as local if either the TR or the PM check says so; only a
            // non-local order with a connection is asked of the server.
            var woLocal = coreRepository.IsTrWorkOrderLocal(workOrderID) || coreRepository.IsPMWorkOrderLocal(workOrderID);
            if (!woLocal && AppGlobal.IsOnline())
            {
                return await RemoteFactory.Create<WoHistoryService>().GetWorkOrderTimeTaken(workOrderID);
            }
            else
            {
                return await Task.Factory.StartNew(() =>
                {
                    var value =
                        DataHelper.ExecuteScalar(DB,
                            "SELECT SUM(TimeTaken) FROM WoHistory WHERE WorkOrderID = @WorkOrderID",
                            DB.CreateParameter("@WorkOrderID", workOrderID));
                    // SUM over no matching rows yields NULL, so an order without history reports
                    // 0; entries of 1.5 and 2 give 3.5.
                    return value == DBNull.Value ? 0 : Convert.ToDecimal(value);
                });
            }
        }

        /// <summary>
        /// The work order ID only decides locality; the total itself is summed over every WoHistory
        /// row with the given TaskID.
        /// </summary>
        public async Task<decimal> GetTotalTimeTakenForTask(int pmTaskID, int workOrderID)
        {
            var woLocal = coreRepository.IsPMWorkOrderLocal(workOrderID);
            // Anything other than a local PM work order returns 0 without contacting the server,
            // even when online.
            if (!woLocal)
            {
                return await Task.FromResult(0);
            }
            else
            {
                return await Task.Factory.StartNew(() =>
                {
                    var value =
                        DataHelper.ExecuteScalar(DB,
                            "SELECT SUM(TimeTaken) FROM WoHistory WHERE TaskID = @TaskID",
                            DB.CreateParameter("@TaskID", pmTaskID));
                    return value == DBNull.Value ? 0 : Convert.ToDecimal(value);
                });
            }
        }

        /// <summary>
        /// The remote path needs three things at once: not local as TR, not local as PM, and
        /// online. Every other case reads the local table.
        /// </summary>
        public async Task<IEnumerable<WoHistory>> GetByWorkOrder(int workOrderID)
        {
            var trLocal = coreRepository.IsTrWorkOrderLocal(workOrderID);
            var pmLocal = coreRepository.IsPMWorkOrderLocal(workOrderID);

            if (!trLocal && !pmLocal && AppGlobal.IsOnline())
            {
                return await RemoteFactory.Create<WoHistoryService>().GetByWorkOrderAsync(workOrderID);
            }

            // A local PM order uses the query that also joins PmTasks; an order that is local as
            // TR, or not local at all while offline, falls through to the TR query.
            if (pmLocal)
                return await DataHelper.GetListAsync<WoHistory>(DB, SQL_SELECT_BYPM,
                    DB.CreateParameter("@WorkOrderID", workOrderID));

            // TR 
            return await DataHelper.GetListAsync<WoHistory>(DB, SQL_SELECT_BYTR,
                DB.CreateParameter("@WorkOrderID", workOrderID));
        }

        /// <summary>
        /// Runs on a worker task and is timed through Serilog; the returned SaveResult carries
        /// validation failures or the server's outcome, while a local save returns the validation
        /// result unchanged.
        /// </summary>
        public async Task<SaveResult> Save(WoHistory history)
        {
            return await Task.Factory.StartNew(() =>
            {
                using (
                    Log.BeginTimedOperation(
                        $"Save WoID={history.WorkOrderID} Event={history.Event} Online={AppGlobal.IsOnline()}"))
                {
                    // Set defauts
                    if (history.Event == WoHistoryEvent.Assert)
                        history.EmployeeID = AppGlobal.User.EmployeeID;

                    // Date and the updating employee are overwritten on every save, so values set
                    // by the caller are ignored.
                    history.Date = DateTime.Now;
                    history.EmployeeUpdatedID = AppGlobal.User.EmployeeID;

                    // Validate first
                    var result = Validate(history);

                    // An invalid entry is returned as is, and nothing is written locally or
                    // remotely.
                    if (result.IsValid)
                    {
                        // Validate already rejects Assert and Close while offline, so those two
                        // events only reach PersistRemote.
                        if (AppGlobal.IsOnline())
                        {
                            result = PersistRemote(history);
                        }
                        else
                        {
                            // The local save reports no result of its own, so success here is the
                            // validation result.
                            PersistLocal(history);
                        }
                    }

                    return result;
                }
            });
        }

        #endregion

        #region Persist

        /// <summary>
        /// Sends the entry to the server and waits for it synchronously, because Save already runs
        /// on a worker task.
        /// </summary>
        private SaveResult PersistRemote(WoHistory history)
        {
            var result = RemoteFactory.Create<WoHistoryService>().Save(history).WaitResult();

            if (result.Success)
            {
                // After the server accepts the entry, the event's effect on WorkOrderTr is
                // mirrored in the local database as well.
                using (var con = DB.GetConnection(true))
                {
                    TryUpdateWorkOrder(con, history);
                }

                // Sync incase we have a WO for the first time
                if (coreRepository.IsTrWorkOrderLocal(history.WorkOrderID) ||
                    coreRepository.IsPMWorkOrderLocal(history.WorkOrderID))
                {
                    // Pulling again brings the newly saved server entry into the local table; the
                    // null means no progress callback.
                    ProcessPull(null);
                }
            }
            else
            {
                Log.Error("Save History Failed WoID={WorkOrderId} Event={WoEvent} Errors {Errors}", history.WorkOrderID,
                    history.Event, result.Errors);
            }

            // The server result is converted whether or not it succeeded, so failures reach the
            // caller as well as the log.
            return result.ToCoreResult();
        }

        /// <summary>
        /// Allocating the ID, inserting the row and updating the work order run in one
        /// DataHelper.UnitOfWork at ReadCommitted, all on the connection it supplies as x.
        /// </summary>
        private void PersistLocal(WoHistory history)
        {
            DataHelper.UnitOfWork(DB, x =>
            {
                history.ID = coreRepository.GetNextOfflineIdentifier();
                Insert(history, x);
                TryUpdateWorkOrder(x, history);
            }, IsolationLevel.ReadCommitted);
        }

        #endregion

        #region SQL

        private const string
            SQL_INSERT =
                "INSERT INTO WoHistory(WoHistoryID, WorkOrderID, TimeTaken, EmployeeID, EmployeeID_Updated, Event, Date, Notes, TaskID) " +
                "VALUES (@WoHistoryID, @WorkOrderID, @TimeTaken, @EmployeeID, @EmployeeID_Updated, @Event, @Date, @Notes, @TaskID)";

        /// <summary>
        /// Only rows with a negative ID are picked up for push, ordered from -1 downward, e.g. -1,
        /// -2, -3; rows from the server are left out.
        /// </summary>
        private const string
            SQL_SELECT_SYNC =
                "SELECT h.WoHistoryID as ID, h.WorkOrderID, h.TimeTaken, h.EmployeeID, h.Notes, h.Event, h.Date, h.TaskID as WoTaskId FROM WoHistory h WHERE h.WoHistoryID < 0 ORDER BY h.WoHistoryID DESC";

        private const string
            SQL_SELECT_BYTR =
                @"
SELECT 
    woh.WoHistoryID as ID,
    woh.WorkOrderID,
    woh.TimeTaken,
    woh.Notes,
    woh.Event,
    woh.Date,
    e.FirstName AS EmployeeFirstName,
    e.LastName AS EmployeeLastName,
    eu.FirstName AS EmployeeUpdatedFirstName,
    eu.LastName AS EmployeeUpdatedLastName
FROM 
    WoHistory woh
    LEFT JOIN Employees e ON woh.EmployeeID = e.EmployeeID
    LEFT JOIN Employees eu ON woh.EmployeeID_Updated = eu.EmployeeID
WHERE
    woh.WorkOrderID = @WorkOrderID
ORDER BY
    woh.Date DESC,
    ID DESC";

        /// <summary>
        /// Unlike the TR query, this sorts on the day part of Date, so entries from the same day
        /// are ordered by ID descending rather than by time.
        /// </summary>
        private const string
            SQL_SELECT_BYPM =
                @"
SELECT 
    woh.WoHistoryID as ID,
    woh.WorkOrderID,
    woh.TimeTaken,
    woh.Notes,
    woh.Event,
    woh.Date,
    woh.TaskID AS WoTaskId,
    t.Description AS TaskDescription,
    e.FirstName AS EmployeeFirstName,
    e.LastName AS EmployeeLastName,
    eu.FirstName AS EmployeeUpdatedFirstName,
    eu.LastName AS EmployeeUpdatedLastName
FROM 
    WoHistory woh
    LEFT JOIN Employees e ON woh.EmployeeID = e.EmployeeID
    LEFT JOIN Employees eu ON woh.EmployeeID_Updated = eu.EmployeeID
    LEFT JOIN PmTasks t ON woh.TaskID = t.PmTaskID
WHERE
    woh.WorkOrderID = @WorkOrderID
ORDER BY
    date(woh.Date) DESC,
    ID DESC";

        private const string
            SQL_UPDATE =
                @"
UPDATE WoHistory SET
    WorkOrderID = @WorkOrderID, 
    TimeTaken = @TimeTaken, 
    EmployeeID = @EmployeeID, 
    EmployeeID_Updated = @EmployeeID_Updated, 
    Event = @Event, 
    Date = @Date, 
    Notes = @Notes,
    TaskID = @TaskID
WHERE WoHistoryID = @WoHistoryID";

        #endregion

        #region Sql Actions

        /// <summary>
        /// Null notes are stored as an empty string; Update binds the same parameter set, and both
        /// are also handed to the pull sync as row handlers.
        /// </summary>
        private void Insert(WoHistory history, IDbConnection connection)
        {
            var param = new[]
            {
                DB.CreateParameter("@WoHistoryID", history.ID),
                DB.CreateParameter("@Event", history.Event),
                DB.CreateParameter("@WorkOrderID", history.WorkOrderID),
                DB.CreateParameter("@TimeTaken", history.TimeTaken),
                DB.CreateParameter("@EmployeeID", history.EmployeeID),
                DB.CreateParameter("@Date", history.Date),
                DB.CreateParameter("@EmployeeID_Updated", history.EmployeeUpdatedID),
                DB.CreateParameter("@Notes", history.Notes ?? string.Empty),
                DB.CreateParameter("@TaskID", history.WoTaskId)
            };
            DataHelper.ExecuteNonQuery(connection, SQL_INSERT, param);
        }

        private void Update(WoHistory history, IDbConnection connection)
        {
            var param = new[]
            {
                DB.CreateParameter("@WoHistoryID", history.ID),
                DB.CreateParameter("@Event", history.Event),
                DB.CreateParameter("@WorkOrderID", history.WorkOrderID),
                DB.CreateParameter("@TimeTaken", history.TimeTaken),
                DB.CreateParameter("@EmployeeID", history.EmployeeID),
                DB.CreateParameter("@Date", history.Date),
                DB.CreateParameter("@EmployeeID_Updated", history.EmployeeUpdatedID),
                DB.CreateParameter("@Notes", history.Notes ?? string.Empty),
                DB.CreateParameter("@TaskID", history.WoTaskId)
            };
            DataHelper.ExecuteNonQuery(connection, SQL_UPDATE, param);
        }

        /// <summary>
        /// Removes one row by ID; used for pull deletions and to drop a local row once the server
        /// has accepted it.
        /// </summary>
        private void Delete(int historyID, IDbConnection connection)
        {
            DataHelper.ExecuteNonQuery(connection, "DELETE FROM WoHistory WHERE WoHistoryID = @WoHistoryID",
                DB.CreateParameter("@WoHistoryID", historyID));
        }

        #endregion

        #region Validation

        /// <summary>
        ///     Check all required fields
        /// </summary>
        private static SaveResult Validate(WoHistory history)
        {
            // All rules below are checked and every failure is added, so one result can carry
            // several messages.
            var result = new SaveResult(history);

            // Assert and Close are allowed only online; both report under the same OnlineOnly key.
            if (!AppGlobal.IsOnline() && history.Event == WoHistoryEvent.Assert)
                result.AddInvalid("OnlineOnly", AppGlobal.Resources.GetString("Accept_work_order_online_validation"));

            if (!AppGlobal.IsOnline() && history.Event == WoHistoryEvent.Close)
                result.AddInvalid("OnlineOnly", AppGlobal.Resources.GetString("Close_work_order_online_validation"));

            if (!IsValidEvent(history.Event))
                result.AddInvalid("Event", AppGlobal.Resources.GetString("Invalid_Event"));

            if (history.WorkOrderID <= 0)
                result.AddInvalid("WorkOrderID", AppGlobal.Resources.GetString("Work_Order_is_not_set"));

            // The limit is inclusive: 500 characters pass, 501 fail; null notes skip this rule.
            if (history.Notes != null && history.Notes.Length > 500)
                result.AddInvalid("Notes", AppGlobal.Resources.GetString("Notes_max_validation"));

            // An Other entry must record time above zero, while any positive time on an event
            // whose IsTimeTakenAvailable is false is rejected; a zero time on other events is
            // accepted.
            if (history.TimeTaken <= 0 && history.Event == WoHistoryEvent.Other)
                result.AddInvalid("TimeTaken", AppGlobal.Resources.GetString("Timetaken_min_validation"));

            if (history.TimeTaken > 0 && !history.Event.IsTimeTakenAvailable())
                result.AddInvalid("TimeTaken", AppGlobal.Resources.GetString("Timetaken_not_available_error"));

            if (history.Event == WoHistoryEvent.Progress && string.IsNullOrEmpty(history.Notes))
                result.AddInvalid("Notes", AppGlobal.Resources.GetString("Notes_empty_Validation"));

            // These three events must name an employee with an ID above zero; for Assert, Save has
            // already filled in the current user's ID before this runs.
            switch (history.Event)
            {
                case WoHistoryEvent.Assigned:
                case WoHistoryEvent.Started:
                case WoHistoryEvent.Other:
                    if (history.EmployeeID <= 0)
                        result.AddInvalid("EmployeeID", AppGlobal.Resources.GetString("Employee_must_be_selected"));
                    break;
            }

            return result;
        }

        #endregion

        #region Private
        /// <summary>
        /// Logic rules to attempt updates on associated Workorder
        /// </summary>
        private void TryUpdateWorkOrder(IDbConnection connection, WoHistory history)
        {
            // Assert assigns the work order to the current user and Reject stamps the rejection
            // date; these updates run before any status change.
            switch (history.Event)
            {
                case WoHistoryEvent.Assert:
                    DataHelper.ExecuteNonQuery(connection,
                        "UPDATE WorkOrderTr SET EmployeeID_Assigned = @EmployeeID WHERE WorkOrderID = @ID",
                        DB.CreateParameter("@ID", history.WorkOrderID),
                        DB.CreateParameter("@EmployeeID", AppGlobal.User.EmployeeID));
                    break;
                case WoHistoryEvent.Reject:
                    DataHelper.ExecuteNonQuery(connection,
                        "UPDATE WorkOrderTr SET DateRejected = @Date WHERE WorkOrderID = @ID",
                        DB.CreateParameter("@ID", history.WorkOrderID), DB.CreateParameter("@Date", DateTime.Now));
                    break;
            }

            // Events with no mapped status leave Status alone; e.g. Close sets Completed, while
            // Reject only sets DateRejected.
            var statusChange = GetNewWoStatusForHistoryEvent(history.Event);
            if (statusChange == null) return;
            DataHelper.ExecuteNonQuery(connection,
                "UPDATE WorkOrderTr SET Status = @Status WHERE WorkOrderID = @ID",
                DB.CreateParameter("@ID", history.WorkOrderID), DB.CreateParameter("@Status", statusChange));
        }

        /// <summary>
        /// Maps only Cancel, Started, Pending and Close to a status; every other event, including
        /// Completed, yields null.
        /// </summary>
        private static WorkOrderStatus? GetNewWoStatusForHistoryEvent(WoHistoryEvent @event)
        {
            switch (@event)
            {
                case WoHistoryEvent.Cancel:
                    return WorkOrderStatus.Cancelled;
                case WoHistoryEvent.Started:
                    return WorkOrderStatus.InProgress;
                case WoHistoryEvent.Pending:
                    return WorkOrderStatus.Pending;
                case WoHistoryEvent.Close:
                    return WorkOrderStatus.Completed;
            }

            return null;
        }

        /// <summary>
        /// Lists the events Validate accepts; any other enum value, such as an undefined cast
        /// number, fails validation.
        /// </summary>
        private static bool IsValidEvent(WoHistoryEvent @event)
        {
            switch (@event)
            {
                case WoHistoryEvent.Assert:
                case WoHistoryEvent.Pending:
                case WoHistoryEvent.Started:
                case WoHistoryEvent.Close:
                case WoHistoryEvent.Assigned:
                case WoHistoryEvent.PartOrdered:
                case WoHistoryEvent.PartReceived:
                case WoHistoryEvent.Reject:
                case WoHistoryEvent.Cancel:
                case WoHistoryEvent.Other:
                case WoHistoryEvent.Progress:
                case WoHistoryEvent.Travelling:
                case WoHistoryEvent.Delayed:
                case WoHistoryEvent.TimeTaken:
                case WoHistoryEvent.Completed:
                    return true;
            }

            return false;
        }

        #endregion

        #region AbstractRepository" />

        /// <summary>
        /// Repeats at the shared work order sync interval.
        /// </summary>
        public override TimeSpan SyncFrequency => Constants.WO_SYNC_TIME;

        /// <summary>
        /// Syncs for any user who sees TR or PM work orders, whether or not the sync is the initial
        /// one.
        /// </summary>
        public override bool CanSync(UserInfo user, bool initialSync) => user.ShowTR || user.ShowPM;

        /// <summary>
        /// Counts the rows the server accepts and reports that count as Sent through the callback.
        /// </summary>
        public override void ProcessPush(Action<DataSyncEventArgs> callback)
        {
            var success = 0;

            // SyncHistoryToServer rethrows on any failure, so a rejected row raises an exception
            // out of this loop.
            DataHelper.GetList<WoHistory>(DB, SQL_SELECT_SYNC).Each(x =>
                SyncHistoryToServer(x, ref success));

            callback.Invoke(new DataSyncEventArgs
            {
                ObjectType = typeof (WoHistory),
                Direction = DataSyncDirection.Outgoing,
                Sent = success
            });
        }

        /// <summary>
        /// Saves one local row to the server, deletes it locally on success, and increments the
        /// caller's counter through the ref parameter.
        /// </summary>
        private void SyncHistoryToServer(WoHistory history, ref int success)
        {
            using (var op = Log.BeginOperation("SyncHistoryToServer ID={HistoryId} WoID={WorkOrderID} Event={Event}",
                history.ID, history.WorkOrderID, history.Event))
            {
                try
                {
                    // Save to remote database
                    var saveResult = RemoteFactory.Create<WoHistoryService>().Save(history).WaitResult();

                    if (saveResult.Success)
                    {
                        success += 1;
                    }
                    else
                    {
                        Log.Error("SyncHistoryToServer Failed ID={HistoryId} WoID={WorkOrderID} {Errors}", history.ID,
                            history.WorkOrderID, saveResult.Errors);
                        // A rejected save is turned into an exception, so the catch below logs it
                        // and rethrows instead of carrying on.
                        throw new ArgumentException($"Error saving history {history.ID} from server");
                    }

                    // Sync down will not have an offline identifier as it has been persisted
                    using (var con = DB.GetConnection(true))
                    {
                        // The local row is deleted only after the server save succeeded, so a
                        // failed push leaves it to be sent again next time.
                        Delete(history.ID, con);
                    }

                    // Marks the timed operation complete; without this call SerilogTimings logs it
                    // as abandoned.
                    op.Complete();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "SyncHistoryToServer Failed ID={HistoryId} WoID={WorkOrderID} ", history.ID,
                        history.WorkOrderID);
                    // Rethrows so the caller sees the failure after it has been logged.
                    throw;
                }
            }
        }

        /// <summary>
        /// Hands the HashWoHistory key, the remote Sync call and the Insert, Update and Delete
        /// helpers to the shared pull logic.
        /// </summary>
        public override void ProcessPull(Action<DataSyncEventArgs> callback)
        {
            ProcessPullResult("HashWoHistory",
                x => RemoteFactory.Create<WoHistoryService>().Sync(x), callback,
                Insert, Update, Delete);
        }

        #endregion
    }
}
