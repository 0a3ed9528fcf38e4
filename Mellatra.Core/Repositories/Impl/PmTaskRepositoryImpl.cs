/*
 * Keeps a local database copy of PM tasks and their lines for work orders. It reads them with SQL,
 * validates and saves user edits, and refreshes impairment status and timers through the remote
 * WorkOrderPmService. Sync pulls go through the base class's ProcessPullResult, which is given the
 * private Insert, Update and Delete methods as row callbacks on its connection. Impairment data
 * flows one way: a remote status result is copied onto the view object, then written back into
 * PmTasks by UpdateImpairmentTask. The write and remote methods run inside Task.Factory.StartNew.
 * The plain reads return DataHelper's async tasks directly.
 */
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Models;
using Serilog;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories.Impl
{
    /// <summary>
    /// Serves the app's PM task reads and writes and also supplies the offline-repository hooks
    /// SyncFrequency, CanSync and ProcessPull.
    /// </summary>
    public class PmTaskRepositoryImpl : AbstractOfflineRepository, IPmTaskRepository
    {
        private const string SQL_TASK_INSERT = @"
INSERT INTO PmTasks(
    PmTaskID,
    WorkOrderID,
    Instructions,
    Description,
    TimeTaken,
    EmployeeID,
	IsImpairment,
	DateToCompleteImpairment,
	ImpairmentCompleteTimerValue,
	ImpairmentCompleteTimerUnit,
	ImpairmentStatus

)
VALUES (
    @PmTaskID,
    @WorkOrderID,
    @Instructions,
    @Description,
    @TimeTaken,
    @EmployeeID,
	@IsImpairment,
	@DateToCompleteImpairment,
	@ImpairmentCompleteTimerValue,
	@ImpairmentCompleteTimerUnit,
	@ImpairmentStatus	
)";

        /// <summary>
        /// Run once per task line from Insert, with PmTaskID tying each line to its parent task
        /// row.
        /// </summary>
        private const string SQL_TL_INSERT = @"
INSERT INTO PmTaskLines(
    PmTaskLineID,
    PmTaskID,
    CheckingValue,
    ReadingValue,
    Detail,
    Type
)
VALUES (
    @PmTaskLineID,
    @PmTaskID,
    @CheckingValue,
    @ReadingValue,
    @Detail,
    @Type
)";

        private const string SQL_TASKS_SELECT_BYWO = @"
SELECT
    t.PmTaskID as ID,
    t.WorkOrderID,
    t.Description,
    t.Instructions,
    t.EmployeeID,
    t.IsImpairment,
    t.DateToCompleteImpairment,
    t.ImpairmentCompleteTimerValue,
    t.ImpairmentCompleteTimerUnit,
    t.ImpairmentStatus,
    e.FirstName || ' ' || e.LastName AS EmployeeName,
    (SELECT COUNT(*) FROM PmTaskLines ptl WHERE ptl.PmTaskID = t.PmTaskID AND ((Type = 'R' AND ReadingValue = '') OR ((Type = 'N' OR Type = 'C') AND CheckingValue = 0))) AS IncompleteLineCount,
    (SELECT COUNT(*) FROM PmTaskLines ptl WHERE ptl.PmTaskID = t.PmTaskID AND ((Type = 'R') OR ((Type = 'N' OR Type = 'C')))) AS CompleteableLineCount,
    (SELECT CASE WHEN @FromTask THEN t.TimeTaken ELSE SUM(woh.TimeTaken) END FROM WoHistory woh WHERE woh.WorkOrderID = @WorkOrderID AND woh.TaskID = t.PmTaskID) AS TimeTaken
FROM
    PmTasks t
    LEFT JOIN Employees e ON t.EmployeeID = e.EmployeeID
WHERE
    t.WorkOrderID = @WorkOrderID";

        private const string SQL_TL_SELECT = @"
SELECT
    tl.PmTaskLineID as ID,
    tl.PmTaskID as TaskID, 
    tl.CheckingValue,
    tl.ReadingValue,
    tl.Detail,
    tl.Type
FROM 
    PmTaskLines tl
    INNER JOIN PmTasks t ON tl.PmTaskID = t.PmTaskID ";

        private const string SQL_DELETE = @"DELETE FROM PmTasks WHERE PmTaskID = @ID;DELETE FROM PmTaskLines WHERE PmTaskID = @ID";

        /// <summary>
        /// Selects only impairment tasks of one work order, with columns aliased for mapping onto
        /// PmImpairmentTaskView. The LEFT JOIN adds the work order's Reason, which is null when
        /// WorkOrderPm has no matching row. GetImpairmentTaskByWorkOrder appends LIMIT 1, and the
        /// ORDER BY makes that the task with the lowest PmTaskID.
        /// </summary>
        private const string SQL_TASKS_SELECT_IMPAIRMENTS_BYWO = @"
SELECT
    t.PmTaskID as ID,
	t.WorkOrderID,
	t.Description as Desc,
	t.DateToCompleteImpairment as CompletionDate,
	t.ImpairmentCompleteTimerValue as TimerValue,
	t.ImpairmentCompleteTimerUnit as TimerUnit,
	t.ImpairmentStatus as Status,    
	w.Reason as Reason
FROM
    PmTasks t
	LEFT JOIN WorkOrderPm w ON t.WorkOrderID = w.WorkOrderID 
WHERE
    t.WorkOrderID = @WorkOrderID AND t.IsImpairment = 1 
ORDER BY
    t.PmTaskID ";

        public PmTaskRepositoryImpl(IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider) : base(databaseProvider, settingsProvider)
        {
        }

        public Task<System.Collections.Generic.IEnumerable<PmTask>> GetByWorkOrder(int workOrderID, bool ttFromTask = false)
        {
            return DataHelper.GetListAsync<PmTask>(DB, SQL_TASKS_SELECT_BYWO, DB.CreateParameter("@WorkOrderID", workOrderID), DB.CreateParameter("@FromTask", ttFromTask));
        }

        /// <summary>
        /// Returns the lines of one task in PmTaskLineID order; the inner join drops lines whose
        /// parent task row no longer exists.
        /// </summary>
        public Task<System.Collections.Generic.IEnumerable<PmTaskLine>> GetTaskLines(int taskID)
        {
            string sql = @"
SELECT
    tl.PmTaskLineID as ID,
    tl.PmTaskID as TaskID, 
    tl.CheckingValue,
    tl.ReadingValue,
    tl.Detail,
    tl.Type
FROM 
    PmTaskLines tl
    INNER JOIN PmTasks t ON tl.PmTaskID = t.PmTaskID WHERE tl.PmTaskID = @TaskID ORDER BY tl.PmTaskLineID";

            return DataHelper.GetListAsync<PmTaskLine>(DB, sql, DB.CreateParameter("@TaskID", taskID));
        }

        /// <summary>
        /// Returns the lines of every task in the work order; there is no ORDER BY, so rows come
        /// back in whatever order the database yields.
        /// </summary>
        public Task<System.Collections.Generic.IEnumerable<PmTaskLine>> GetTaskLinesByWorkOrder(int workOrderID)
        {
            string sql = @"
SELECT
    tl.PmTaskLineID as ID,
    tl.PmTaskID as TaskID, 
    tl.CheckingValue,
    tl.ReadingValue,
    tl.Detail,
    tl.Type
FROM 
    PmTaskLines tl
    INNER JOIN PmTasks t ON tl.PmTaskID = t.PmTaskID  WHERE t.WorkOrderID = @WorkOrderID";

            return DataHelper.GetListAsync<PmTaskLine>(DB, sql, DB.CreateParameter("@WorkOrderID", workOrderID));
        }

        /// <summary>
        /// Saves only TimeTaken and EmployeeID; all other fields of task are ignored. An EmployeeID
        /// of 0 and a negative TimeTaken each add an error, and any error means nothing is written.
        /// A TimeTaken of 0 is accepted.
        /// </summary>
        public Task<SaveResult> UpdateTask(PmTask task)
        {
            return Task<SaveResult>.Factory.StartNew(() =>
            {
                var result = new SaveResult(task);

                if (task.EmployeeID == 0)
                    result.AddInvalid("EmployeeID", AppGlobal.Resources.GetString("Select_an_employee_error"));

                if (task.TimeTaken < 0)
                    result.AddInvalid("TimeTaken", AppGlobal.Resources.GetString("Time_taken_less_than_zero"));

                if (result.IsValid)
                {
                    DataHelper.Execute(SqlUpdateBuilder.Create("PmTasks")
                                                   .Set("TimeTaken", task.TimeTaken)
                                                   .Set("EmployeeID", task.EmployeeID)
                                                   .WhereEq("PmTaskID", task.ID));
                }

                return result;
            });
        }

        /// <summary>
        /// Each line is validated and saved on its own. A bad line is skipped and its errors are
        /// gathered into the combined result, while valid lines before and after it are still
        /// written, so an invalid result does not mean nothing was saved.
        /// </summary>
        public Task<SaveResult> UpdateTaskLines(params PmTaskLine[] taskLines)
        {
            return Task<SaveResult>.Factory.StartNew(() =>
            {
                var result = new SaveResult();

                foreach (var taskline in taskLines)
                {
                    var tresult = new SaveResult();

                    if (taskline.Type == "R")
                    {
                        // Only type R lines are length-checked: a 50-character reading passes and
                        // a 51-character one fails.
                        if (taskline.ReadingValue.Length > 50)
                        {
                            tresult.AddInvalid("Reading Line", AppGlobal.Resources.GetString("Reading_max_character_validation"));
                        }
                    }

                    if (tresult.IsValid)
                    {
                        // Type T lines pass validation but are never written.
                        if (taskline.Type != "T")
                        {
                            DataHelper.Execute(SqlUpdateBuilder.Create("PmTaskLines")
                                                               .Set("CheckingValue", taskline.CheckingValue)
                                                               .Set("ReadingValue", taskline.ReadingValue)
                                                               .WhereEq("PmTaskLineID", taskline.ID));
                        }
                    }

                    if (!tresult.IsValid)
                        tresult.Errors.Each(x => result.AddInvalid(x.Key, x.Value));
                }

                return result;
            });
        }

        /// <summary>
        /// Because LIMIT 1 is appended, a work order with several impairment tasks yields only the
        /// one with the lowest PmTaskID. GetUpdatedImpairmentTaskStatusByWorkOrder checks the
        /// result for null.
        /// </summary>
        public Task<PmImpairmentTaskView> GetImpairmentTaskByWorkOrder(int workOrderID)
        {
            return DataHelper.GetObjectAsync<PmImpairmentTaskView>(DB, SQL_TASKS_SELECT_IMPAIRMENTS_BYWO + " LIMIT 1", DB.CreateParameter("@WorkOrderID", workOrderID));
        }

        /// <summary>
        /// The remote service is asked for the current status and completion date only when the
        /// local task is not Completed and the app is online. Those values are then copied onto the
        /// view and saved locally. Offline or completed tasks come back exactly as stored, and a
        /// work order with no impairment task gives null.
        /// </summary>
        public Task<PmImpairmentTaskView> GetUpdatedImpairmentTaskStatusByWorkOrder(int workOrderID)
        {
            return Task<PmImpairmentTaskView>.Factory.StartNew(() =>
            {
                var impairmentTask = this.GetImpairmentTaskByWorkOrder(workOrderID).WaitResult();

                if (impairmentTask == null) return null;

                if (impairmentTask.Status != ImpairmentStatus.Completed && AppGlobal.IsOnline())
                {
                    var impairmentStatus = RemoteFactory.Create<Employees.Api.Client.WorkOrderPmService>().GetImpairmentTaskStatus(impairmentTask.ID).WaitResult();

                    impairmentTask.Status = impairmentStatus.Status;
                    impairmentTask.CompletionDate = impairmentStatus.DateToCompleteImpairment;

                    UpdateImpairmentTask(impairmentTask);
                }

                return impairmentTask;
            });
        }

        /// <summary>
        /// Writes back only ImpairmentStatus and DateToCompleteImpairment from the view,
        /// synchronously on the calling thread; both callers already run inside a StartNew task.
        /// </summary>
        private void UpdateImpairmentTask(PmImpairmentTaskView task)
        {
            DataHelper.Execute(SqlUpdateBuilder.Create("PmTasks").Set("ImpairmentStatus", task.Status).Set("DateToCompleteImpairment", task.CompletionDate).WhereEq("PmTaskID", task.ID));
        }

        /// <summary>
        /// Start and Stop differ only in the ImpairmentTimerAction passed on.
        /// </summary>
        public Task<SaveResult> StartImpairmentTimer(PmImpairmentTaskView task)
        {
            return PerformImpairmenTimerAction(task, ImpairmentTimerAction.Start);
        }

        public Task<SaveResult> StopImpairmentTimer(PmImpairmentTaskView task)
        {
            return PerformImpairmenTimerAction(task, ImpairmentTimerAction.Stop);
        }

        /// <summary>
        /// Timer actions need the server: offline, an Online error is added and nothing is sent.
        /// Online, the remote result's Status, when present, is copied onto task and saved locally
        /// before the remote result is converted into the returned SaveResult. A remote result with
        /// a null Status is still converted and returned, but local data is left as it was.
        /// </summary>
        private Task<SaveResult> PerformImpairmenTimerAction(PmImpairmentTaskView task, ImpairmentTimerAction action)
        {
            return Task<SaveResult>.Factory.StartNew(() =>
            {
                // The timed scope wraps the whole action, so its log entry covers both the remote
                // call and the local write.
                using (Log.BeginTimedOperation($"PerformImpairmenTimerAction WoID={task.WorkOrderID} TaskID={task.ID} Action={action} Online={AppGlobal.IsOnline()}"))
                {
                    var result = new SaveResult(task);

                    if (!AppGlobal.IsOnline())
                        result.AddInvalid("Online", AppGlobal.Resources.GetString("Action_perform_offline_error"));

                    if (result.IsValid)
                    {
                        var saveResult = RemoteFactory.Create<Employees.Api.Client.WorkOrderPmService>().PerformImpairmentTimerAction(task.ID, action).WaitResult();

                        if (saveResult.Status != null)
                        {
                            Log.Debug($"WoID={task.WorkOrderID} TaskID={task.ID} Status={saveResult.Status.Status} CompletionDate={saveResult.Status.DateToCompleteImpairment}");

                            task.Status = saveResult.Status.Status;
                            task.CompletionDate = saveResult.Status.DateToCompleteImpairment;

                            UpdateImpairmentTask(task);
                        }

                        result = saveResult.ToCoreResult(task);
                    }
                    else
                    {
                        Log.Error($"PerformImpairmenTimerAction WoID={task.WorkOrderID} TaskID={task.ID} Action={action} Failed {result.Errors}");
                    }

                    return result;
                }
            });
        }

        /// <summary>
        /// Sync callback for new rows. It writes the task with TimeTaken and EmployeeID forced to
        /// 0, whatever the incoming task holds, then one row for each entry in task.TaskLines, all
        /// on the sync's connection conn.
        /// </summary>
        private void Insert(PmTask task, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_TASK_INSERT,
                DB.CreateParameter("@PmTaskID", task.ID),
                DB.CreateParameter("@WorkOrderID", task.WorkOrderID),
                DB.CreateParameter("@Instructions", task.Instructions),
                DB.CreateParameter("@Description", task.Description),
                DB.CreateParameter("@TimeTaken", 0),
                DB.CreateParameter("@EmployeeID", 0),
                DB.CreateParameter("@IsImpairment", task.IsImpairment),
                DB.CreateParameter("@DateToCompleteImpairment", task.DateToCompleteImpairment),
                DB.CreateParameter("@ImpairmentCompleteTimerValue", task.ImpairmentCompleteTimerValue),
                DB.CreateParameter("@ImpairmentCompleteTimerUnit", task.ImpairmentCompleteTimerUnit),
                DB.CreateParameter("@ImpairmentStatus", task.ImpairmentStatus));

            task.TaskLines.Each(x => DataHelper.ExecuteNonQuery(conn, SQL_TL_INSERT,
                DB.CreateParameter("@PmTaskLineID", x.ID),
                DB.CreateParameter("@PmTaskID", task.ID),
                DB.CreateParameter("@CheckingValue", x.CheckingValue),
                DB.CreateParameter("@ReadingValue", x.ReadingValue),
                DB.CreateParameter("@Detail", x.Detail),
                DB.CreateParameter("@Type", x.Type)));
        }

        /// <summary>
        /// Sync callback for changed rows. It refreshes only the five impairment columns, so a pull
        /// leaves locally entered TimeTaken, EmployeeID, description, instructions and line values
        /// in place.
        /// </summary>
        private void Update(PmTask task, IDbConnection conn)
        {
            DataHelper.Execute(SqlUpdateBuilder.Create("PmTasks")
                                               .Set("IsImpairment", task.IsImpairment)
                                               .Set("DateToCompleteImpairment", task.DateToCompleteImpairment)
                                               .Set("ImpairmentCompleteTimerValue", task.ImpairmentCompleteTimerValue)
                                               .Set("ImpairmentCompleteTimerUnit", task.ImpairmentCompleteTimerUnit)
                                               .Set("ImpairmentStatus", task.ImpairmentStatus)
                                               .WhereEq("PmTaskID", task.ID), conn);
        }

        private void Delete(int taskID, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE, DB.CreateParameter("@ID", taskID));
        }

        #region abstract overriden methods

        public override System.TimeSpan SyncFrequency => Constants.WO_PM_SYNC_TIME;

        /// <summary>
        /// Sync is enabled only for users with ShowPM set; initialSync makes no difference.
        /// </summary>
        public override bool CanSync(UserInfo user, bool initialSync)
        {
            return user.ShowPM;
        }

        public override void ProcessPull(System.Action<DataSyncEventArgs> callback)
        {
            // Hands the base pull routine the name HashPmTasks, the remote PmTaskService.Sync
            // method, and Insert, Update and Delete as row callbacks; callback is passed through
            // unchanged.
            ProcessPullResult("HashPmTasks", RemoteFactory.Create<PmTaskService>().Sync, callback, Insert, Update, Delete);
        }
        #endregion
    }
}
