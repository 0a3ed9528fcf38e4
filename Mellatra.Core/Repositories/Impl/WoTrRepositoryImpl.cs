/*
 * Keeps a local SQL table of TR work orders (WorkOrderTr) in step with a remote WorkOrderTrService
 * and answers list, lookup and count queries against it. Reads use local rows first and fall back
 * to the server when online, while every list except "my work" is fetched from the server through
 * a paged query built by ToQuery. Write actions (invoice received, lease changes, dispatch,
 * create) collect validation errors locally, reach the server only when online, and on success
 * call ProcessPull. ProcessPull replays the server's changes through Insert, SyncUpdate and Delete
 * and then raises IsNewCountChanged with the fresh unread count. Many methods run blocking waits
 * inside Task.Factory.StartNew so callers still get a Task.
 */
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Repositories;
using Mellatra.Core.Services;
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using Mellatra.Core.Views.Tr;
using Mellatra.Core.Views.Tr.Service;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Client.Models;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Client.v2Models;
using Mellatra.Employees.Api.Client.v2Models.Tr.Args;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore;
using Serilog;
using Serilog.Context;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories.Impl
{
    /// <summary>
    /// Offline-capable repository; DB, Log and ProcessPullResult are used below without being
    /// declared here, so they come from the base class.
    /// </summary>
    public class WoTrRepositoryImpl : AbstractOfflineRepository, IWoTrRepository
    {
        /// <summary>
        /// Collaborating repositories, assigned once by either constructor and only read
        /// afterwards; they feed GetActionMessage, the create-data view, sync-time pool updates and
        /// attachment handling.
        /// </summary>
        private readonly IAreaRepository areaRepository;
        private readonly IFileAttachmentRepository fileAttachmentRepository;
        private readonly IRequestTypeRepository requestTypeRepository;
        private readonly ITenantRepository tenantRepository;
        private readonly IUserRepository userRepository;
        private readonly IWoHistoryRepository historyRepository;
        private readonly IWorkOrderServiceRepository serviceRepository;
        /// <summary>
        /// Filled lazily by the HttpService property; neither constructor assigns it.
        /// </summary>
        private IHttpService httpService;

        /// <summary>
        /// Counts rows flagged UnRead = 1; Insert sets the flag outside the initial sync and
        /// MarkAsRead clears it, while SQL_UPDATE leaves it alone.
        /// </summary>
        const string SQL_UNREAD_COUNT = "SELECT COUNT(*) FROM WorkOrderTr WHERE UnRead = 1";
        /// <summary>
        /// Read by ShouldUnReject before an update overwrites the stored dispatch date, so it
        /// returns the value that was there before the sync.
        /// </summary>
        const string SQL_GETDISPATCHED = "SELECT DateDispatched FROM WorkOrderTr WHERE WorkOrderID = @WorkOrderID";

        /// <summary>
        /// Uses named parameters, so Insert may pass them in a different order from this column
        /// list; UnRead is set only here and never by the update statement.
        /// </summary>
        const string SQL_INSERT = @"
INSERT INTO WorkOrderTr(
    WorkOrderID,
    RequestID,
    DisplayID,
    SortID,
    Instructions,
    Status,
    Priority,
    RequestTypeID,
    RequestTypeDescription,
    RequestTypeIsBillable,
    AreaID,
    TenantID,
    TenantName,
    ContactID,
    ContactName,
    DateScheduled,
    DateDispatched,
    EmployeeID_Assigned,
    IsPendingInvoice,
    LeaseID,
    TenantIsTaxExempt,
    MissingLease,
    InactiveLease,
    TenantPhoneNumber,
    ContactPhoneNumber,
    CustomField,
    UnRead
) VALUES (
    @WorkOrderID,
    @RequestID,
    @DisplayID,
    @SortID,
    @Instructions,
    @Status,
    @Priority,
    @RequestTypeID,
    @RequestTypeDescription,
    @RequestTypeIsBillable,
    @AreaID,
    @TenantID,
    @TenantName,
    @ContactID,
    @ContactName,
    @DateScheduled,
    @DateDispatched,
    @EmployeeID_Assigned, 
    @IsPendingInvoice,
    @LeaseID,
    @TenantIsTaxExempt,
    @MissingLease,
    @InactiveLease,
    @TenantPhoneNumber,
    @ContactPhoneNumber, 
    @CustomField,
    @UnRead
)";

        /// <summary>
        /// Leaves out UnRead and DateRejected, so a sync update keeps the row's read flag and
        /// rejection; SyncUpdate clears DateRejected separately when the order was dispatched
        /// again.
        /// </summary>
        const string SQL_UPDATE = @"
UPDATE WorkOrderTr SET    
    RequestID = @RequestID,
    DisplayID = @DisplayID,
    SortID = @SortID,
    Instructions = @Instructions,
    Status = @Status,
    Priority = @Priority,
    RequestTypeID = @RequestTypeID,
    RequestTypeDescription = @RequestTypeDescription,
    RequestTypeIsBillable = @RequestTypeIsBillable,
    AreaID = @AreaID,
    TenantID = @TenantID,
    TenantName = @TenantName,
    ContactID = @ContactID,
    ContactName = @ContactName,
    DateScheduled = @DateScheduled,
    DateDispatched = @DateDispatched,
    EmployeeID_Assigned = @EmployeeID_Assigned,
    IsPendingInvoice = @IsPendingInvoice,
    LeaseID = @LeaseID,
    TenantIsTaxExempt = @TenantIsTaxExempt,
    MissingLease = @MissingLease,
    InactiveLease = @InactiveLease,
    TenantPhoneNumber = @TenantPhoneNumber,
    ContactPhoneNumber = @ContactPhoneNumber,
    CustomField = @CustomField
WHERE WorkOrderID = @WorkOrderID";

        /// <summary>
        /// Removes a single row by its WorkOrderID; called by the base sync for rows the server
        /// reports as gone.
        /// </summary>
        const string SQL_DELETE = @"DELETE FROM WorkOrderTr WHERE WorkOrderID = @WorkOrderID";

        /// <summary>
        /// Takes its collaborators from the static Data registry and the AppGlobal providers; the
        /// HTTP client is obtained later through the HttpService property on first use.
        /// </summary>
        public WoTrRepositoryImpl(IHttpService httpService)
            : base(AppGlobal.DatabaseProvider, AppGlobal.SettingsProvider)
        {
            this.areaRepository = Data.Areas;
            this.fileAttachmentRepository = Data.FileAttachments;
            this.requestTypeRepository = Data.RequestTypes;
            this.tenantRepository = Data.Tenants;
            this.userRepository = Data.Users;
            this.historyRepository = Data.WoHistories;
            this.serviceRepository = Data.WoServies;
        }

        /// <summary>
        /// Constructor with explicit collaborators; the HTTP client is still resolved lazily
        /// through HttpService.
        /// </summary>
        public WoTrRepositoryImpl(
            IDatabaseProvider databaseProvider,
            ISettingsProvider settingsProvider,
            IAreaRepository areaRepository,
            IFileAttachmentRepository fileAttachmentRepository,
            IRequestTypeRepository requestTypeRepository,
            ITenantRepository tenantRepository,
            IUserRepository userRepository,
            IWoHistoryRepository historyRepository,
            IWorkOrderServiceRepository serviceRepository
        ) : base(databaseProvider, settingsProvider)
        {
            this.areaRepository = areaRepository;
            this.fileAttachmentRepository = fileAttachmentRepository;
            this.requestTypeRepository = requestTypeRepository;
            this.tenantRepository = tenantRepository;
            this.userRepository = userRepository;
            this.historyRepository = historyRepository;
            this.serviceRepository = serviceRepository;
        }

        /// <summary>
        /// Resolves IHttpService from the Mvx container on first access and reuses it on later
        /// calls; Persist is the only caller here.
        /// </summary>
        public IHttpService HttpService
        {
            get
            {
                this.httpService = this.httpService ?? Mvx.Resolve<IHttpService>();
                return this.httpService;
            }
        }
        
        /// <summary>
        /// Maps each TR list type to its query; only MyTrWork is answered from the local table, the
        /// rest go to the server, and any other value throws ArgumentException.
        /// </summary>
        public Task<Employees.Api.Models.QueryResult<WorkOrderTr>> GetTrWorkOrderList(WoListType listType, WoListSearchView view, CancellationToken token = default)
        {
            switch (listType)
            {
                case WoListType.MyTrWork:
                    return this.GetMyWorkList(view, token);
                case WoListType.TrOutstanding:
                    return this.GetOutstandingList(view, token);
                case WoListType.TrRequiresDispatch:
                    return this.GetToDispatchList(view, token);
                case WoListType.TrEscalated:
                    return this.GetEscalationList(view, token);
                case WoListType.TrScheduled:
                    return this.GetScheduledList(view, token);
                case WoListType.TrCompleted:
                    return this.GetCompletedList(view, token);
                default:
                    throw new ArgumentException("Invalid list type");
            }
        }

        /// <summary>
        /// Local lookup that also returns message, history and attachment counts; messages count
        /// when they match the work order id or share a positive request id with it.
        /// </summary>
        public async Task<WorkOrderTr> GetByID(int woID, CancellationToken token = default)
        {
            // Completed and rejected orders are filtered out here, so for those the local lookup
            // misses and the method goes to the server when online or returns null when offline.
            SqlSelectBuilder sql = GetDefaultLocalQuery()
                .Select(
                    "(SELECT COUNT(*) FROM Messages m WHERE m.WorkOrderID = wo.WorkOrderID or (m.RequestID > 0 and m.RequestID = wo.RequestID)) AS MessageCount",
                    "(SELECT COUNT(*) FROM WoHistory h WHERE h.WorkOrderID = wo.WorkOrderID) AS HistoryCount",
                    "(SELECT COUNT(*) FROM FileAttachments fa WHERE fa.WorkOrderID = wo.WorkOrderID) AS AttachmentCount"
                )
                .NotEq("wo.Status", WorkOrderStatus.Completed)
                .IsNull("DateRejected")
                .Eq("ID", woID);

            WorkOrderTr wo = await DataHelper.GetObjectAsync<WorkOrderTr>(
                this.DB,
                sql.ToString(),
                sql.Parameters.ToArray()
            );

            // Offline, the result is whatever the local query found, possibly null, and
            // ServiceCount is not filled.
            if (AppGlobal.IsOnline())
            {

                // A local hit gets its ServiceCount from the service repository; a miss is fetched
                // from the server on a pool thread with the caller's token.
                if (wo != null) { wo.ServiceCount = await serviceRepository.GetServicesCount(woID); }
                else
                    wo = await Task.Factory
                        .StartNew(() => RemoteFactory.Create<WorkOrderTrService>().GetByID(woID, token), token);
            }

            return wo;
        }

        /// <summary>
        /// Resolves a display id to a work order id: the local row first, then the server when
        /// online, otherwise 0. No status or rejection filter is applied here, unlike GetByID.
        /// </summary>
        public Task<int> GetByDisplayID(string displayID, CancellationToken token = default)
        {
            // The local read is synchronous, so it runs on a pool thread to keep callers
            // non-blocking.
            return Task<int>.Factory.StartNew(() =>
            {
                SqlSelectBuilder sql = GetDefaultLocalQuery().Eq("DisplayID", displayID);

                WorkOrderTr wo = DataHelper.GetObject<WorkOrderTr>(
                    this.DB,
                    sql.ToString(),
                    sql.Parameters.ToArray()
                );

                if (wo == null && AppGlobal.IsOnline())
                    return RemoteFactory.Create<WorkOrderTrService>().GetByDisplayID(displayID, token);

                return wo != null ? wo.ID : 0;
            }, token);
        }

        /// <summary>
        /// Builds the action message by loading total time and services in parallel; a pool thread
        /// blocks until both continuations have written their own property of the shared view.
        /// </summary>
        public Task<ActionMessageView> GetActionMessage(int workOrderId)
        {
            return Task.Factory.StartNew(() =>
            {
                var view = new ActionMessageView();
                // If either source task faults, reading x.Result inside its continuation faults
                // that continuation too, and WaitAll throws an AggregateException out of the
                // returned task.
                Task.WaitAll(
                    this.historyRepository
                        .GetTotalTimeTakenForWorkOrder(workOrderId)
                        .ContinueWith(x => view.TimeTaken = x.Result)
                    ,
                    this.serviceRepository
                        .GetByWorkOrder(workOrderId)
                        .ContinueWith(x => view.Services = x.Result.Select(y => new WorkOrderServiceView()
                        {
                            LabourAmount = y.LabourAmount,
                            LabourTaxAmount = y.LabourTaxAmount,
                            AdminAmount = y.AdminAmount,
                            AdminTaxAmount = y.AdminTaxAmount,
                            MaterialAmount = y.MaterialAmount,
                            MaterialTaxAmount = y.MaterialTaxAmount,
                            MarkupAmount = y.MarkupAmount,
                            MarkupTaxAmount = y.MarkupTaxAmount,
                            IsAdminFixed = y.IsAdminFixed,
                            IsMarkupFixed = y.IsMarkupFixed,
                            IsBillable = y.IsBillable,
                            IsExternal = y.IsExternal
                        }).ToList())
                );
                return view;
            });
        }

        /// <summary>
        /// Counts non-completed, non-rejected local orders, using the same filter as
        /// GetMyWorkListInternal so the total matches the pages; Lt relies on every open status
        /// ordering below Completed.
        /// </summary>
        public Task<int> GetMyWorkCount(int propertyID, CancellationToken token = default)
        {
            var sb = SqlSelectBuilder
                .Create("WorkOrderTr wo")
                .Select("COUNT(*)")
                .Lt("wo.Status", WorkOrderStatus.Completed)
                .IsNull("DateRejected");
            // The area, building and property joins are added only for a positive property id; 0
            // or a negative id counts across all properties without joining.
            if (propertyID > 0)
            {                
                sb.Join("INNER JOIN Areas a ON wo.AreaID = a.AreaID")
                    .Join("INNER JOIN Buildings b ON b.BuildingID = a.BuildingID")
                    .Join("INNER JOIN Properties p ON b.PropertyID = p.PropertyID")
                    .Eq("p.PropertyID", propertyID);
            }
            return DataHelper.ExecuteCountAsync(this.DB, sb.ToString(), sb.Parameters.ToArray());
        }

        /// <summary>
        /// Total unread count across all properties; ProcessPull sends it to IsNewCountChanged
        /// listeners.
        /// </summary>
        public Task<int> UnReadCount()
        {
            return DataHelper.ExecuteCountAsync(this.DB, SQL_UNREAD_COUNT);
        }

        /// <summary>
        /// Same unread count narrowed to one property through the area, building and property
        /// joins; a non-positive id counts everywhere.
        /// </summary>
        public Task<int> UnreadWorkCountByPropertyId(int propertyID)
        {
            var sb = SqlSelectBuilder
                .Create("WorkOrderTr wo")
                .Select("COUNT(*)")
                .Eq("wo.UnRead", 1);
            if (propertyID > 0)
            {
                sb.Join("INNER JOIN Areas a ON wo.AreaID = a.AreaID")
                    .Join("INNER JOIN Buildings b ON b.BuildingID = a.BuildingID")
                    .Join("INNER JOIN Properties p ON b.PropertyID = p.PropertyID").Eq("p.PropertyID", propertyID);
            }
            return DataHelper.ExecuteCountAsync(this.DB, sb.ToString(), sb.Parameters.ToArray());
        }

        /// <summary>
        /// Raised by ProcessPull after every pull with the current unread count.
        /// </summary>
        public event EventHandler<int> IsNewCountChanged;

        private void OnIsNewCountUpdated(int isNewCount)
        {
            if (IsNewCountChanged != null)
                IsNewCountChanged(this, isNewCount);
        }

        /// <summary>
        /// Clears the unread flag for one order on a pool thread; it does not raise
        /// IsNewCountChanged, so listeners see the lower count only after the next pull.
        /// </summary>
        public Task MarkAsRead(int workOrderId)
        {
            return Task.Factory.StartNew(() =>
            {
                SqlUpdateBuilder sb = SqlUpdateBuilder
                    .Create("WorkOrderTr")
                    .Set("UnRead", 0)
                    .WhereEq("WorkOrderID", workOrderId);
                
                DataHelper.Execute(sb, true);
            });
        }

        #region Query Methods
        /// <summary>
        /// Fills total and page in parallel from local data; each continuation writes a different
        /// property of result, so no lock is needed. The token only cancels the continuations and
        /// the outer task.
        /// </summary>
        public Task<Employees.Api.Models.QueryResult<WorkOrderTr>> GetMyWorkList(WoListSearchView view, CancellationToken token = default)
        {
            return Task<Employees.Api.Models.QueryResult<WorkOrderTr>>.Factory.StartNew(() =>
            {
                var result = new Employees.Api.Models.QueryResult<WorkOrderTr>();
                Task.WaitAll(
                    this.GetMyWorkCount(view.PropertyID)
                        .ContinueWith(x => result.Total = x.Result, token),
                    this.GetMyWorkListInternal(view)
                        .ContinueWith(x => result.Results = x.Result.ToArray(), token)
                );
                return result;
            }, token);
        }

        /// <summary>
        /// Server-side list; ToQuery turns the page, size, sorts and property id into the remote
        /// query.
        /// </summary>
        public Task<Employees.Api.Models.QueryResult<WorkOrderTr>> GetOutstandingList(WoListSearchView view, CancellationToken token = default)
        {
            return RemoteFactory.Create<WorkOrderTrService>().GetOutstandingListAsync(ToQuery(view), token);
        }

        /// <summary>
        /// Server-side scheduled list built from the same ToQuery paging.
        /// </summary>
        public Task<Employees.Api.Models.QueryResult<WorkOrderTr>> GetScheduledList(WoListSearchView view, CancellationToken token = default)
        {
            return RemoteFactory.Create<WorkOrderTrService>().GetScheduledListAsync(ToQuery(view));
        }

        /// <summary>
        /// Server-side list of orders waiting for dispatch.
        /// </summary>
        public Task<Employees.Api.Models.QueryResult<WorkOrderTr>> GetToDispatchList(WoListSearchView view, CancellationToken token = default)
        {
            return RemoteFactory.Create<WorkOrderTrService>().GetToDispatchListAsync(ToQuery(view), token);
        }

        /// <summary>
        /// Server-side list of escalated orders.
        /// </summary>
        public Task<Employees.Api.Models.QueryResult<WorkOrderTr>> GetEscalationList(WoListSearchView view, CancellationToken token = default)
        {
            return RemoteFactory.Create<WorkOrderTrService>().GetEscalationListAsync(ToQuery(view), token);
        }

        /// <summary>
        /// Server-side list of completed orders; completed rows are excluded from local queries, so
        /// they come from here.
        /// </summary>
        public Task<Employees.Api.Models.QueryResult<WorkOrderTr>> GetCompletedList(WoListSearchView view, CancellationToken token = default)
        {
            return RemoteFactory.Create<WorkOrderTrService>().GetCompletedListAsync(ToQuery(view), token);
        }

        /// <summary>
        /// Server-side search that filters by property, building, contact, tenant, floor, suite and
        /// request type text instead of a property id, and can include closed orders.
        /// </summary>
        public Task<Employees.Api.Models.QueryResult<WorkOrderTr>> Search(WoListSearchView view, CancellationToken token = default)
        {
            WorkOrderTrService client = RemoteFactory.Create<WorkOrderTrService>();
            var query = new WoTrQuery
            {
                InlineCount = InlineCountType.AllPages,
                Top = view.MaxResults,
                Skip = ToSkipFromPage(view.Page, view.MaxResults),
                OrderBy = ToSort(view.Sorts),
                UtcOffset = GetUtcOffset(),
                PropertyName = view.PropertyName,
                BuildingName = view.BuildingName,
                ContactName = view.ContactName,
                TenantName = view.TenantName,
                Floor = view.Floor,
                Suite = view.Suite,
                RequestTypeDescription = view.RequestTypeDescription,
                IncludeClosed = view.IncludeClosed
            };

            return client.SearchAsync(query, token);
        }
        #endregion Query Methods

        /// <summary>
        /// Online-only action: offline it returns an invalid result and logs without calling the
        /// server; online the server's result replaces the local one whether it succeeded or not.
        /// </summary>
        public Task<SaveResult> SetInvoiceReceived(int workOrderId)
        {
            return Task<SaveResult>.Factory.StartNew(() => {
                // The timed operation spans validation, the server call and any pull, so the
                // logged duration includes the resync.
                using (Log.BeginTimedOperation(string.Format("SetInvoiceReceived WoID={0} Online={1}", workOrderId, AppGlobal.IsOnline())))
                {
                    SaveResult result = new SaveResult(workOrderId);
                    if (!AppGlobal.IsOnline())
                        result.AddInvalid("Online", AppGlobal.Resources.GetString("Action_completed_offline_error"));

                    if (result.IsValid)
                    {
                        var x = RemoteFactory.Create<WorkOrderTrService>().UpdatePendingInvoice(workOrderId).WaitResult();
                        // The pull runs synchronously on this thread, so the local table already
                        // reflects the change when the returned task completes.
                        if (x.Success)
                            this.ProcessPull(null);

                        result = x.ToCoreResult();
                    }
                    else
                    {
                        Log.Error("SetInvoiceReceived WoID={WorkOrderId} Failed {Errors}", workOrderId, result.Errors);
                    }
                    return result;
                }
            });
        }

        /// <summary>
        /// Same online-only pattern as SetInvoiceReceived, sending the lease arguments to the
        /// server and pulling on success.
        /// </summary>
        public Task<SaveResult> UpdateLease(LeaseArgs args)
        {
            return Task<SaveResult>.Factory.StartNew(() => {
                using (Log.BeginTimedOperation(string.Format("UpdateLease {0} Online={1}", args, AppGlobal.IsOnline())))
                {
                    SaveResult result = new SaveResult(args);
                    if (!AppGlobal.IsOnline())
                        result.AddInvalid("Online", AppGlobal.Resources.GetString("Action_completed_offline_error"));

                    if (result.IsValid)
                    {
                        var x = RemoteFactory.Create<WorkOrderTrService>().UpdateLease(args).WaitResult();
                        if (x.Success)
                            this.ProcessPull(null);

                        result = x.ToCoreResult();
                    }
                    else
                    {
                        Log.Error("UpdateLease Failed {LeaseArgs} {Errors}", args, result.Errors);
                    }
                    return result;
                }
            });
        }

        /// <summary>
        /// Same online-only pattern, asking the server to reset the lease on one order and pulling
        /// on success.
        /// </summary>
        public Task<SaveResult> ResetLease(int workOrderId)
        {
            return Task<SaveResult>.Factory.StartNew(() => {
                using (Log.BeginTimedOperation(string.Format("ResetLease WoID={0} Online={1}", workOrderId, AppGlobal.IsOnline())))
                {
                    SaveResult result = new SaveResult(workOrderId);
                    if (!AppGlobal.IsOnline())
                        result.AddInvalid("Online", AppGlobal.Resources.GetString("Action_completed_offline_error"));

                    if (result.IsValid)
                    {
                        var x = RemoteFactory.Create<WorkOrderTrService>().ResetLease(workOrderId).WaitResult();
                        if (x.Success)
                            this.ProcessPull(null);

                        result = x.ToCoreResult();
                    }
                    else
                    {
                        Log.Error("ResetLease WoID={WorkOrderId}, Failed {Errors}", workOrderId, result.Errors);
                    }
                    return result;
                }
            });
        }

        /// <summary>
        /// Saves through the service repository and pulls TR orders only when the save was valid,
        /// so a rejected save leaves the local table untouched.
        /// </summary>
        public async Task<SaveResult> SaveWos(WorkOrderService wos)
        {
            SaveResult result = await this.serviceRepository.Save(wos);
            if (result.IsValid)
            {
                this.ProcessPull(null);
            }
            return result;
        }

        /// <summary>
        /// Collects every validation error before deciding, so one result can report several fields
        /// at once.
        /// </summary>
        public Task<SaveResult> AssignAndDispatch(DispatchArgs args)
        {
            return Task<SaveResult>.Factory.StartNew(() => {
                using (Log.BeginTimedOperation(string.Format("AssignAndDispatch {0} Online={1}", args, AppGlobal.IsOnline())))
                {
                    SaveResult result = new SaveResult(args);

                    // Employee id must be positive; the work order id is checked only against 0,
                    // so negative ids are not rejected here.
                    if (args.EmployeeID <= 0)
                        result.AddInvalid("EmployeeID", AppGlobal.Resources.GetString("Select_an_employee_error"));

                    if (args.WorkOrderID == 0)
                        result.AddInvalid("WorkOrderID", AppGlobal.Resources.GetString("Select_a_work_order_error"));

                    // Instructions must be non-empty and at most 2048 characters; 2048 passes and
                    // 2049 fails.
                    if (args.Instructions.IsEmpty())
                    {
                        result.AddInvalid("Instructions", AppGlobal.Resources.GetString("Enter_instructions_error"));
                    }
                    else if (args.Instructions.Length > 2048)
                    {
                        result.AddInvalid("Instructions", AppGlobal.Resources.GetString("Instructions_max_legth_validation"));
                    }

                    if (!AppGlobal.IsOnline())
                        result.AddInvalid("Action", AppGlobal.Resources.GetString("Assign_a_workorder_online_error"));

                    // On success the locally built valid result is returned rather than the
                    // server's; only a failure takes the converted server result.
                    if (result.IsValid)
                    {
                        var serverResult = RemoteFactory.Create<WorkOrderTrService>().AssignAndDispatch(args).WaitResult();
                        if (serverResult.Success)
                        {
                            this.ProcessPull(null);
                            // The attachment pull needs the concrete repository type because
                            // ProcessPull is called on it directly, so the local attachment table
                            // is refreshed too.
                            FileAttachmentRepositoryImpl fa = this.fileAttachmentRepository as FileAttachmentRepositoryImpl;
                            fa.ProcessPull(null);
                        }
                        else
                        {
                            result = serverResult.ToCoreResult(args);
                            Log.Error("AssignAndDispatch Failed {DispatchArgs} {Errors}", args, result.Errors);
                        }
                    }

                    return result;
                }
            });
        }

        /// <summary>
        /// Runs Validate, then Persist, then an optional AssignAndDispatch, each step only when the
        /// previous result is valid.
        /// </summary>
        public async Task<SaveResult> Create(WoCreateArgs wo, params FileAttachment[] attachments)
        {
            using (Log.BeginTimedOperation(string.Format("CreateWorkOrder Online={0}", AppGlobal.IsOnline())))
            {
                SaveResult result = this.Validate(wo, attachments);

                // need to hold on to the EmployeeAssignedId because the
                // v2/Tr/Wo service does not process this value when creating
                // a WO.  The value must be processed separately.
                int? empId = wo.EmployeeAssignedId;
                // Cleared before Persist posts the object and restored afterwards, so the server
                // never receives the employee id during the create.
                wo.EmployeeAssignedId = 0;

                if (result.IsValid)
                {
                    result = await this.Persist(wo, attachments);
                    wo.EmployeeAssignedId = empId;
                    if (result.IsValid)
                    {
                        // The cast expects Entity to hold the boxed int id that Persist passed to
                        // ToCoreResult.
                        int woId = (int)result.Entity;
                        // A null employee id means no dispatch. Otherwise the dispatch result
                        // replaces the create result, so a failed dispatch is reported even though
                        // the order already exists on the server.
                        if (woId > 0 && wo.EmployeeAssignedId.HasValue)
                        {
                            result = await this.AssignAndDispatch(
                                new DispatchArgs()
                                {
                                    EmployeeID = wo.EmployeeAssignedId.Value,
                                    WorkOrderID = woId,
                                    Instructions = wo.Instructions
                                }
                            );
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Loads the data needed to create an order for one property in parallel; request types are
        /// loaded only for users with ShowTR and otherwise stay at their default in the view.
        /// </summary>
        public Task<CreateDataView> GetBuildingRequestTypesTenantsForProperty(int propertyId)
        {
            return Task<CreateDataView>.Factory.StartNew(() =>
            {
                var dataView = new CreateDataView();
                if (AppGlobal.User.ShowTR)
                {
                    Task.WaitAll(
                        this.requestTypeRepository.GetByProperty(propertyId)
                            .ContinueWith(x =>
                            {
                                // Each continuation takes the lock on dataView while assigning its
                                // property; WaitAll returns only after all assignments are done.
                                lock (dataView)
                                {
                                    dataView.RequestTypes = x.Result;
                                }
                            }),
                        this.areaRepository.GetBuildingList(propertyId)
                            .ContinueWith(x =>
                            {
                                lock (dataView)
                                {
                                    dataView.Buildings = x.Result;
                                }
                            }),
                        this.tenantRepository.GetByProperty(propertyId)
                            .ContinueWith(x =>
                            {
                                lock (dataView)
                                {
                                    dataView.Tenants = x.Result;
                                }
                            })
                    );
                }
                else
                {
                    Task.WaitAll(
                        this.areaRepository.GetBuildingList(propertyId)
                            .ContinueWith(x =>
                            {
                                lock (dataView)
                                {
                                    dataView.Buildings = x.Result;
                                }
                            }),
                        this.tenantRepository.GetByProperty(propertyId)
                            .ContinueWith(x =>
                            {
                                lock (dataView)
                                {
                                    dataView.Tenants = x.Result;
                                }
                            })
                    );
                }

                return dataView;
            });
        }

        /// <summary>
        /// Compares the stored dispatch date with the incoming one on the sync connection and is
        /// true only when the stored date is earlier. For example, stored 09:00 and incoming 10:00
        /// gives true, an equal time gives false, and a NULL column gives false.
        /// </summary>
        private bool ShouldUnReject(IDbConnection conn, int woid, DateTime dateDispatched)
        {
            var scalarResult = DataHelper.ExecuteScalar(conn, SQL_GETDISPATCHED, this.DB.CreateParameter("@WorkOrderID", woid));
            if (scalarResult == DBNull.Value)
                return false;
            return ((DateTime)scalarResult) < dateDispatched;
        }

        #region IDataSynchronization
        /// <summary>
        /// Sync interval is the shared work-order constant.
        /// </summary>
        public override TimeSpan SyncFrequency
        {
            get
            {
                return Constants.WO_SYNC_TIME;
            }
        }

        /// <summary>
        /// Only users with ShowTR take part in TR sync; the initial-sync flag does not change the
        /// answer.
        /// </summary>
        public override bool CanSync(UserInfo user, bool initialSync)
        {
            return user.ShowTR;
        }

        /// <summary>
        /// Hands the hash key, the remote Sync call and the per-row handlers to the base, then
        /// blocks on UnReadCount to notify listeners and log. Every caller in this class passes a
        /// null callback.
        /// </summary>
        public override void ProcessPull(Action<DataSyncEventArgs> callback)
        {
            this.ProcessPullResult("HashWorkOrderTr", RemoteFactory.Create<WorkOrderTrService>().Sync, callback, this.Insert, this.SyncUpdate, this.Delete);
            this.OnIsNewCountUpdated(this.UnReadCount().Result);
            this.Log.Information("IsNewCountUpdated, TrCount={0}", this.UnReadCount().Result);
        }

        /// <summary>
        /// Order matters: ShouldUnReject must read the old DateDispatched before Update overwrites
        /// it. Clearing DateRejected afterwards brings a re-dispatched order back into the local
        /// queries, which filter on DateRejected IS NULL.
        /// </summary>
        private void SyncUpdate(WorkOrderTr wo, IDbConnection conn)
        {
            // The assigned employee is passed to the user repository for pool bookkeeping before
            // the row is written, as Insert also does.
            this.userRepository.AddOrUpdatePools(wo.EmployeeAssignedID);
            bool shouldUnReject = this.ShouldUnReject( conn, wo.ID, wo.DateDispatched);
            this.Update(wo, conn);
            if( shouldUnReject)
            {
                DataHelper.ExecuteNonQuery(conn,
                    "UPDATE WorkOrderTr SET DateRejected = NULL WHERE WorkOrderID = @WorkOrderID",
                    this.DB.CreateParameter("@WorkOrderID", wo.ID));
            }
        }

        /// <summary>
        /// Writes a new row from the server copy; a null SortID is stored as an empty string.
        /// </summary>
        private void Insert(WorkOrderTr wo, IDbConnection conn)
        {
            this.userRepository.AddOrUpdatePools(wo.EmployeeAssignedID);
            DataHelper.ExecuteNonQuery(conn, SQL_INSERT,
                this.DB.CreateParameter("@WorkOrderID", wo.ID),
                this.DB.CreateParameter("@RequestID", wo.RequestID),
                this.DB.CreateParameter("@DisplayID", wo.DisplayID),
                this.DB.CreateParameter("@SortID", wo.SortID ?? string.Empty),
                this.DB.CreateParameter("@Instructions", wo.Instructions),
                this.DB.CreateParameter("@Status", wo.Status),
                this.DB.CreateParameter("@Priority", wo.Priority),
                this.DB.CreateParameter("@RequestTypeID", wo.RequestTypeID),
                this.DB.CreateParameter("@RequestTypeDescription", wo.RequestTypeDescription),
                this.DB.CreateParameter("@AreaID", wo.AreaID),
                this.DB.CreateParameter("@TenantID", wo.TenantID),
                this.DB.CreateParameter("@TenantName", wo.TenantName),
                this.DB.CreateParameter("@ContactID", wo.ContactID),
                this.DB.CreateParameter("@ContactName", wo.ContactName),
                this.DB.CreateParameter("@DateScheduled", wo.DateScheduled),
                this.DB.CreateParameter("@DateDispatched", wo.DateDispatched),
                this.DB.CreateParameter("@EmployeeID_Assigned", wo.EmployeeAssignedID),
                this.DB.CreateParameter("@IsPendingInvoice", wo.IsPendingInvoice),
                this.DB.CreateParameter("@LeaseID", wo.LeaseID),
                this.DB.CreateParameter("@TenantIsTaxExempt", wo.TenantIsTaxExempt),
                this.DB.CreateParameter("@MissingLease", wo.MissingLease),
                this.DB.CreateParameter("@InactiveLease", wo.InactiveLease),
                this.DB.CreateParameter("@TenantPhoneNumber", wo.TenantPhoneNumber),
                this.DB.CreateParameter("@ContactPhoneNumber", wo.ContactPhoneNumber),
                this.DB.CreateParameter("@CustomField", wo.CustomField),
                this.DB.CreateParameter("@UnRead", AppGlobal.DataSyncService.IntialSyncRunning ? 0 : 1),
                this.DB.CreateParameter("@RequestTypeIsBillable", wo.RequestTypeIsBillable)
            );
        }

        /// <summary>
        /// Overwrites every synced column of an existing row; UnRead and DateRejected are kept as
        /// they are.
        /// </summary>
        private void Update(WorkOrderTr wo, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_UPDATE,
                this.DB.CreateParameter("@WorkOrderID", wo.ID),
                this.DB.CreateParameter("@RequestID", wo.RequestID),
                this.DB.CreateParameter("@DisplayID", wo.DisplayID),
                this.DB.CreateParameter("@SortID", wo.SortID ?? string.Empty),
                this.DB.CreateParameter("@Instructions", wo.Instructions),
                this.DB.CreateParameter("@Status", wo.Status),
                this.DB.CreateParameter("@Priority", wo.Priority),
                this.DB.CreateParameter("@RequestTypeID", wo.RequestTypeID),
                this.DB.CreateParameter("@RequestTypeDescription", wo.RequestTypeDescription),
                this.DB.CreateParameter("@AreaID", wo.AreaID),
                this.DB.CreateParameter("@TenantID", wo.TenantID),
                this.DB.CreateParameter("@TenantName", wo.TenantName),
                this.DB.CreateParameter("@ContactID", wo.ContactID),
                this.DB.CreateParameter("@ContactName", wo.ContactName),
                this.DB.CreateParameter("@DateScheduled", wo.DateScheduled),
                this.DB.CreateParameter("@DateDispatched", wo.DateDispatched),
                this.DB.CreateParameter("@EmployeeID_Assigned", wo.EmployeeAssignedID),
                this.DB.CreateParameter("@IsPendingInvoice", wo.IsPendingInvoice),
                this.DB.CreateParameter("@LeaseID", wo.LeaseID),
                this.DB.CreateParameter("@TenantIsTaxExempt", wo.TenantIsTaxExempt),
                this.DB.CreateParameter("@MissingLease", wo.MissingLease),
                this.DB.CreateParameter("@InactiveLease", wo.InactiveLease),
                this.DB.CreateParameter("@TenantPhoneNumber", wo.TenantPhoneNumber),
                this.DB.CreateParameter("@ContactPhoneNumber", wo.ContactPhoneNumber),
                this.DB.CreateParameter("@CustomField", wo.CustomField),
                this.DB.CreateParameter("@RequestTypeIsBillable", wo.RequestTypeIsBillable)
            );
        }

        /// <summary>
        /// Deletes only the local copy; nothing is sent to the server.
        /// </summary>
        private void Delete(int workOrderID, IDbConnection conn)
        {
            DataHelper.ExecuteNonQuery(conn, SQL_DELETE, this.DB.CreateParameter("@WorkOrderID", workOrderID));
        }
        #endregion IDataSynchronization

        #region Private Methods
        /// <summary>
        /// Gathers all errors, including permission and online state, instead of stopping at the
        /// first one.
        /// </summary>
        private SaveResult Validate(WoCreateArgs wo, params FileAttachment[] attachments)
        {
            var result = new SaveResult(wo);

            if (!AppGlobal.User.ShowTR)
                result.AddInvalid("EmployeeID", AppGlobal.Resources.GetString("Create_tr_permission_error"));

            if (!AppGlobal.IsOnline())
                result.AddInvalid("Online", AppGlobal.Resources.GetString("Create_wordorder_online_error"));

            if (wo.Instructions.IsEmpty())
            {
                result.AddInvalid("Instructions", AppGlobal.Resources.GetString("Enter_instruction_error"));
            }
            else if (wo.Instructions.Length > 2048)
            {
                result.AddInvalid("Instructions", AppGlobal.Resources.GetString("Instructions_max_legth_validation"));
            }

            if (wo.AreaId <= 0)
                result.AddInvalid("AreaID", AppGlobal.Resources.GetString("Location_selection_incomplete_error"));

            // Only negative request type ids are rejected, so 0 passes this check.
            if (wo.RequestTypeId < 0)
                result.AddInvalid("RequestTypeID", AppGlobal.Resources.GetString("Request_Type_is_required"));

            // Attachment errors are keyed by file name plus a 1-based position, so the second file
            // "photo.jpg" reports under "photo.jpg_2", and its messages are joined as "A.  B.  ".
            int i = 1;
            attachments.Each(x =>
            {
                SaveResult saveResult = this.fileAttachmentRepository.IsValid(x, true);
                if (!saveResult.IsValid)
                {
                    StringBuilder sb = new StringBuilder();
                    saveResult.Errors.Each(err => sb.AppendFormat("{0}.  ", err.Value));
                    result.AddInvalid(string.Format("{0}_{1}", x.FileName, i), sb.ToString());
                }
                i++;
            });

            return result;
        }

        /// <summary>
        /// Posts to the "tr/wo" endpoint, then uploads attachments one by one only when the server
        /// accepted the order.
        /// </summary>
        private async Task<SaveResult> Persist(WoCreateArgs wo, params FileAttachment[] attachments)
        {
            // There is no longer a way to set the priority from the client.
            wo.Priority = 0;

            SaveResult result = new SaveResult(wo);
            Mellatra.Employees.Api.Client.v2Models.SaveResult serverResult = await this.HttpService.Post<Mellatra.Employees.Api.Client.v2Models.SaveResult>("tr/wo", wo);
            if (serverResult.Success)
            {
                // Each attachment is tied to the new id and uploaded synchronously; the first
                // failure logs and throws ApplicationException out of Create, after the order
                // already exists on the server.
                attachments.Each(att =>
                {
                    att.WorkOrderID = serverResult.EntityID;
                    Task<SaveResult> x = this.fileAttachmentRepository.Create(att, Module.TR);
                    x.Wait();
                    if (!x.Result.IsValid)
                    {
                        this.Log.Error("CreateWorkOrder Failed to upload attachment for WoID={WorkOrderId} {Errors}", att.WorkOrderID, x.Result.Errors);
                        throw new ApplicationException("Unable to save file attachment for workorder");
                    }
                });
                // The returned entity is the new work order id, which Create unboxes.
                result = serverResult.ToCoreResult(serverResult.EntityID);
            }
            else
            {
                this.Log.Error("CreateWorkOrder Failed {Errors}", serverResult.Errors);
                // Server validation errors are copied field by field, so callers see the same
                // shape of result as local validation produces.
                serverResult.Errors.Each(x => result.AddInvalid(x.Property, x.ErrorMessage));
            }

            return result;
        }

        /// <summary>
        /// Page query for "my work" with the same status and rejection filter as GetMyWorkCount;
        /// the property filter relies on the p alias from GetDefaultLocalQuery's joins.
        /// </summary>
        private Task<IEnumerable<WorkOrderTr>> GetMyWorkListInternal(WoListSearchView view)
        {
            SqlSelectBuilder sb = GetDefaultLocalQuery()
                .Select("(SELECT COUNT(*) FROM FileAttachments fa WHERE fa.WorkOrderID = wo.WorkOrderID) AS AttachmentCount")
                .Lt("wo.Status", WorkOrderStatus.Completed)
                .IsNull("DateRejected");

            if (view.PropertyID > 0)
                sb.Eq("p.PropertyID", view.PropertyID);

            // Sorts are applied in the given order, so the first one is the primary key; with no
            // sorts the database order is used.
            if (!view.Sorts.IsEmpty())
            {
                view.Sorts.ToList()
                    .ForEach(x => sb.OrderBy(x.Column, x.IsDescending));
            }

            sb.Paginate(view.MaxResults, view.Page);

            return DataHelper.GetListAsync<WorkOrderTr>(this.DB, sb.ToString(), sb.Parameters.ToArray());
        }

        /// <summary>
        /// Turns a 1-based page into an offset: page 3 with 20 per page gives 40, and page 0 gives
        /// -20, which is clamped to 0.
        /// </summary>
        private static int ToSkipFromPage(int page, int max)
        {
            var skip = (page - 1) * max;

            if (skip < 0)
                skip = 0;

            return skip;
        }

        /// <summary>
        /// Gives "Column desc" for descending sorts and just "Column" otherwise, because Trim
        /// removes the trailing space left by the empty suffix.
        /// </summary>
        private static string[] ToSort(IEnumerable<SortParameter> parms)
        {
            return parms.Select(x => string.Format("{0} {1}", x.Column, x.IsDescending ? "desc" : string.Empty).Trim()).ToArray();
        }

        /// <summary>
        /// Local offset from UTC in minutes as text, for example "-300" at UTC-5 or "330" at
        /// UTC+5:30, formatted with the current culture.
        /// </summary>
        private static string GetUtcOffset()
        {
            var offset =  DateTimeOffset.Now.Offset.TotalMinutes.ToString();
            return offset;
        }

        /// <summary>
        /// Remote paging query for the list methods; unlike Search it filters only by property id.
        /// </summary>
        private static WoTrQuery ToQuery(WoListSearchView search)
        {
            var query = new WoTrQuery()
            {
                InlineCount = InlineCountType.AllPages,
                Top = search.MaxResults,
                Skip = ToSkipFromPage(search.Page, search.MaxResults),
                OrderBy = ToSort(search.Sorts),
                PropertyID = search.PropertyID,
                UtcOffset = GetUtcOffset()
            };

            return query;
        }

        /// <summary>
        /// Base local query whose aliases match WorkOrderTr property names such as ID and
        /// EmployeeAssignedID. The LEFT JOIN keeps unassigned orders with null employee fields,
        /// while the INNER JOINs drop orders whose area, building or property is not stored
        /// locally.
        /// </summary>
        private static SqlSelectBuilder GetDefaultLocalQuery()
        {
            return SqlSelectBuilder
                .Create(@"WorkOrderTr wo")
                .Select(
                    "wo.WorkOrderID as ID", "wo.RequestID", "wo.DisplayID",
                    "wo.Instructions", "wo.Status", "wo.Priority as Priority", "wo.DateDispatched",
                    "wo.DateScheduled", "p.PropertyID", "p.PropertyName", "p.ShowServicesOnMobile as PropertyShowServicesOnMobile",
                    "b.BuildingID", "b.BuildingName",
                    "a.AreaID", "a.Floor", "a.Suite", "a.IsCommon as AreaIsCommon",
                    "wo.ContactID", "wo.ContactName", "wo.TenantID",
                    "wo.TenantName", "wo.TenantIsTaxExempt",
                    "e.EmployeeID as EmployeeAssignedID", "e.FirstName as EmployeeAssignedFirstName",
                    "e.LastName as EmployeeAssignedLastName", "e.IsPool AS IsAssignedToPool",
                    "wo.RequestTypeID", "wo.RequestTypeDescription", "wo.RequestTypeIsBillable",
                    "wo.IsPendingInvoice", "wo.LeaseID", "wo.MissingLease", "wo.InactiveLease",
                    "wo.TenantPhoneNumber", "wo.ContactPhoneNumber", "wo.CustomField", "wo.UnRead"
                )
                .Join(
                    "LEFT JOIN Employees e ON wo.EmployeeID_Assigned = e.EmployeeID",
                    "INNER JOIN Areas a ON wo.AreaID = a.AreaID",
                    "INNER JOIN Buildings b ON a.BuildingID = b.BuildingID",
                    "INNER JOIN Properties p ON b.PropertyID = p.PropertyID"
                );
        }
        #endregion Private Methods
    }
}
