/*
 * Reads employees from the local database for the staff directory and for per-property assignee
 * pick lists, and pulls employee changes from a remote service into that database. SearchDirectory
 * builds a paged query and a count query with the same filters and runs them side by side. The
 * GetAssignable methods share the base query from GetDefaultAssignableList, add one availability
 * flag each, and split the rows into employee, vendor and pool lists through ToGenericListView.
 * ProcessPull fetches the changes since the stored hash, reports counts through the callback, then
 * applies deletes, updates and creates in that order in one unit of work, writing the new hash
 * last.
 */
using Mellatra.Core.Sql;
using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.SearchViews;
using System.Collections.Generic;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using SerilogTimings.Extensions;
using Mellatra.Employees.Api.Models;
namespace Mellatra.Core.Repositories.Impl
{
    public class EmployeeRepositoryImpl : AbstractOfflineRepository, IEmployeeRespository
    {
        /// <summary>
        /// EmployeeID is aliased to ID so rows map onto the model's ID property; the trailing space
        /// lets GetByID append a WHERE clause directly. IsVendor is not selected here.
        /// </summary>
        private const string SQL_SELECT = @"
SELECT 
    e.EmployeeID as ID, 
    e.FirstName, 
    e.LastName, 
    e.Role, 
    e.Phone, 
    e.EmergencyPhone1, 
    e.EmergencyPhone2, 
    e.EmergencyEmail, 
    e.EmergencySms, 
    e.TrDeviceAddress, 
    e.TrDeviceType,
    e.PmDeviceAddress,
    e.PmDeviceType,
    e.IsAvailableTr, 
    e.IsAvailablePm,
	e.IsAvailablePi,
	e.IsPool 
FROM Employees e ";

        /// <summary>
        /// Column order differs from the VALUES-free parameter order in DoCreates, which is
        /// harmless because every value is bound by name.
        /// </summary>
        private const string SQL_INSERT = @"
INSERT INTO Employees(
    EmployeeID, 
    FirstName, 
    LastName, 
    Role, 
    Phone, 
    EmergencyPhone1, 
    EmergencyPhone2,
    EmergencySms, 
    EmergencyEmail, 
    TrDeviceAddress, 
    TrDeviceType,
    PmDeviceAddress,
    PmDeviceType,
    IsPool, 
    IsVendor, 
    IsAvailableTr, 
    IsAvailablePm,
	IsAvailablePi
) VALUES (
    @EmployeeID, 
    @FirstName, 
    @LastName, 
    @Role, 
    @Phone, 
    @EmergencyPhone1, 
    @EmergencyPhone2, 
    @EmergencySms, 
    @EmergencyEmail, 
    @TrDeviceAddress, 
    @TrDeviceType,
    @PmDeviceAddress,
    @PmDeviceType,
    @IsPool, 
    @IsVendor, 
    @IsAvailableTr,
    @IsAvailablePm,
	@IsAvailablePi
)";

        /// <summary>
        /// Every column is overwritten from the incoming record, so a field the service sends as
        /// null replaces the stored value.
        /// </summary>
        private const string SQL_UPDATE = @"
UPDATE Employees SET 
    FirstName = @FirstName, 
    LastName = @LastName, 
    Role = @Role, 
    Phone = @Phone, 
    EmergencyPhone1 = @EmergencyPhone1,
    EmergencyPhone2 = @EmergencyPhone2,
    EmergencyEmail = @EmergencyEmail,
    EmergencySms = @EmergencySms,
    TrDeviceAddress = @TrDeviceAddress,
    TrDeviceType = @TrDeviceType,
    PmDeviceAddress = @PmDeviceAddress,
    PmDeviceType = @PmDeviceType,
    IsPool = @IsPool,
    IsVendor = @IsVendor,
    IsAvailableTr = @IsAvailableTr,
    IsAvailablePm = @IsAvailablePm,
	IsAvailablePi = @IsAvailablePi
WHERE EmployeeID = @EmployeeID";

        /// <summary>
        /// Two statements: the property links are removed before the employee row, so no
        /// PropertyEmployees rows are left pointing at a removed employee.
        /// </summary>
        private const string SQL_DELETE = "DELETE FROM PropertyEmployees WHERE EmployeeID = @EmployeeID;DELETE FROM Employees WHERE EmployeeID = @EmployeeID";
        private const string SQL_INSERT_EP = "INSERT INTO PropertyEmployees (PropertyID, EmployeeID) VALUES (@PropertyID, @EmployeeID)";
        /// <summary>
        /// Removes every property link of one employee; DoUpdates runs it before re-inserting the
        /// current links.
        /// </summary>
        private const string SQL_DELETE_EP = "DELETE FROM PropertyEmployees WHERE EmployeeId = @EmployeeID";
        /// <summary>
        /// Settings key holding the hash returned by the last pull; it is sent back to Sync so the
        /// service can reply with changes since then.
        /// </summary>
        private const string HASH_KEY = "HashEmployees";


        public EmployeeRepositoryImpl(Infrastructure.IDatabaseProvider databaseProvider, Infrastructure.ISettingsProvider settingsProvider)
			: base(databaseProvider, settingsProvider)
        {

        }

        /// <summary>
        /// Both builders carry identical filters so Total counts all matching rows while Results
        /// holds only the requested page; vendors, pools and four roles are always excluded.
        /// </summary>
        public Task<Employees.Api.Models.QueryResult<EmployeeDirectoryView>> SearchDirectory(DirectorySearchView view)
        {
			var sql = SqlSelectBuilder.Create("Employees e")
				.Select("e.EmployeeID as ID", "trim(e.FirstName || ' ' || e.LastName) AS Name")
				.Eq("e.IsVendor", false)
				.Eq("e.IsPool", false)
				.NotEq("e.Role", (int)EmployeeRole.Sales)
				.NotEq("e.Role", (int)EmployeeRole.Leasing)
				.NotEq("e.Role", (int)EmployeeRole.ResidentServices)
				.NotEq("e.Role", (int)EmployeeRole.ResidentSupport)
				.OrderBy(view.Order)
				.Paginate(view.MaxResults, view.Page);

			var countSql = SqlSelectBuilder.Create("Employees e")
				.Select("COUNT(*)")
				.Eq("e.IsVendor", false)
				.Eq("e.IsPool", false)
				.NotEq("e.Role", (int)EmployeeRole.Sales)
				.NotEq("e.Role", (int)EmployeeRole.Leasing)
				.NotEq("e.Role", (int)EmployeeRole.ResidentServices)
				.NotEq("e.Role", (int)EmployeeRole.ResidentSupport);

			// A PropertyID of zero or less means no property filter. EXISTS is used rather than a
			// join so an employee linked to the property more than once still yields one row.
			if (view.PropertyID > 0)
			{
				sql.Where("EXISTS (SELECT * FROM PropertyEmployees pe WHERE pe.PropertyID = @PropertyID AND pe.EmployeeID = e.EmployeeID)", DB.CreateParameter("@PropertyID", view.PropertyID));
				countSql.Where("EXISTS (SELECT * FROM PropertyEmployees pe WHERE pe.PropertyID = @PropertyID AND pe.EmployeeID = e.EmployeeID)", DB.CreateParameter("@PropertyID", view.PropertyID));
			}

			// Matches a substring of the full name: "ne Sm" becomes "%ne Sm%" and matches "Joanne
			// Smith".
			if (!view.Name.IsEmpty())
			{
				sql.Where("(FirstName || ' ' || LastName) LIKE @Name", DB.CreateParameter("@Name", "%" + view.Name + "%"));
				countSql.Where("(FirstName || ' ' || LastName) LIKE @Name", DB.CreateParameter("@Name", "%" + view.Name + "%"));
			}

			// The two continuations write different properties of this shared object. WaitAll
			// waits on the continuation tasks, so both properties are set before it is returned;
			// if either query fails, reading x.Result throws and WaitAll rethrows, faulting the
			// returned task.
			var queryResult = new QueryResult<EmployeeDirectoryView>();
			return Task.Factory.StartNew(() =>
			{
				 Task.WaitAll(
					DataHelper.GetListAsync<EmployeeDirectoryView>(DB, sql.ToString(), sql.Parameters.ToArray()).ContinueWith(x => { queryResult.Results = x.Result.ToArray(); }),
					DataHelper.ExecuteCountAsync(DB, countSql.ToString(), countSql.Parameters.ToArray()).ContinueWith(x => { queryResult.Total = x.Result; })
				);

				return queryResult;
			});
		}

		/// <summary>
		/// Any module other than PM and PI, TR included, falls through to the TR list.
		/// </summary>
		public Task<AssignableList> GetAssignableForModule(int propertyID, Module module)
		{
			switch (module)
			{
				case Module.PM : return GetAssignableForPm(propertyID);
				case Module.PI : return GetAssignableForPi(propertyID);
				default: return GetAssignableForTr(propertyID);
			}
		}

		public Task<AssignableList> GetAssignableForTr(int propertyID)
        {
            // The query runs synchronously on a thread-pool task. A row flagged as both vendor and
            // pool lands in both Vendors and Pools, while Employees holds only rows with neither
            // flag.
            return Task<AssignableList>.Factory.StartNew(() =>
            {
                var sql = GetDefaultAssignableList(propertyID)
                    .Eq("IsAvailableTr", true);

                var employees = DataHelper.GetList<Employees.Api.Models.Employee>(DB, sql.ToString(), sql.Parameters.ToArray());
                
                var generics = new AssignableList 
                {
                    Employees = ToGenericListView(employees, x => !x.IsPool && !x.IsVendor),
                    Vendors = ToGenericListView(employees, x => x.IsVendor),
                    Pools = ToGenericListView(employees, x => x.IsPool)
                };

                return generics;
            });
        }

        public Task<AssignableList> GetAssignableForPm(int propertyID)
        {
            return Task<AssignableList>.Factory.StartNew(() =>
            {
                // Same split as GetAssignableForTr, filtered by the PM availability flag instead.
                var sql = GetDefaultAssignableList(propertyID)
                    .Eq("e.IsAvailablePm", true);

                System.Collections.Generic.IEnumerable<Employees.Api.Models.Employee> employees = DataHelper.GetList<Employees.Api.Models.Employee>(DB, sql.ToString(), sql.Parameters.ToArray());

                var generics = new AssignableList
                {
                    Employees = ToGenericListView(employees, x => !x.IsPool && !x.IsVendor),
                    Vendors = ToGenericListView(employees, x => x.IsVendor),
                    Pools = ToGenericListView(employees, x => x.IsPool)
                };

                return generics;
            });
        }

		public Task<AssignableList> GetAssignableForPi(int propertyID)
		{
			return Task<AssignableList>.Factory.StartNew(() =>
			{
				// Pools are excluded in SQL, so Pools is returned as an empty list rather than
				// filtered from rows.
				var sql = GetDefaultAssignableList(propertyID)
					.Eq("e.IsAvailablePi", true)
					.Eq("e.IsPool", false);

				System.Collections.Generic.IEnumerable<Employees.Api.Models.Employee> employees = DataHelper.GetList<Employees.Api.Models.Employee>(DB, sql.ToString(), sql.Parameters.ToArray());

				var generics = new AssignableList
				{
					Employees = ToGenericListView(employees, x => !x.IsPool && !x.IsVendor),
					Vendors = ToGenericListView(employees, x => x.IsVendor),
					Pools = new List<GenericListView>(0)
				};

				return generics;
			});
		}

		/// <summary>
		/// id is an int, so concatenation yields digits only: 42 gives "... FROM Employees e WHERE
		/// ID = 42". Filters on the ID name produced by SQL_SELECT.
		/// </summary>
		public Task<Employees.Api.Models.Employee> GetByID(int id)
		{
			return DataHelper.GetObjectAsync<Employees.Api.Models.Employee>(DB, SQL_SELECT + "WHERE ID = " + id);
		}

		/// <summary>
		/// Keeps only employees linked to the property and drops three roles; unlike
		/// SearchDirectory, ResidentSupport is not excluded. The FirstName/LastName order is
		/// superseded by ToGenericListView, which sorts again by full name.
		/// </summary>
		private SqlSelectBuilder GetDefaultAssignableList(int propertyID)
		{
			return SqlSelectBuilder.Create("Employees e")
					.NotEq("e.Role", (int)EmployeeRole.Sales)
					.NotEq("e.Role", (int)EmployeeRole.Leasing)
					.NotEq("e.Role", (int)EmployeeRole.ResidentServices)
					.Where("EXISTS (SELECT * FROM PropertyEmployees pe WHERE pe.PropertyID = @PropertyID AND pe.EmployeeID = e.EmployeeID)", DB.CreateParameter("@PropertyID", propertyID))
					.Select("e.EmployeeID as ID", "e.FirstName", "e.LastName", "e.IsVendor", "e.IsPool")
					.OrderBy("FirstName")
					.OrderBy("LastName");
		}

        /// <summary>
        /// Returns a deferred query, so the source list is enumerated once per list it is used for.
        /// Null name parts format as empty and Trim drops the spare space: FirstName "Ann" with
        /// LastName null gives "Ann".
        /// </summary>
        private static IEnumerable<GenericListView> ToGenericListView(IEnumerable<Employees.Api.Models.Employee> list, Func<Employees.Api.Models.Employee, bool> filter)
        {
            var filtered = from x in list.Where(filter)
                           select new GenericListView { ID = x.ID, Name = string.Format("{0} {1}", x.FirstName, x.LastName).Trim() };

            return filtered.OrderBy(x => x.Name);
        }

        public override void ProcessPull(Action<DataSyncEventArgs> callback)
        {
            // Timed at Debug level; the completion message carries the create, update and delete
            // counts.
            using (var op = Log.OperationAt(Serilog.Events.LogEventLevel.Debug, Serilog.Events.LogEventLevel.Debug).Begin("ProcessPullResult"))
            {
                // With no stored hash the default null is sent, as on the first pull.
                var employees = RemoteFactory.Create<Employees.Api.Client.EmployeeService>().Sync(SettingsProvider.GetValue(HASH_KEY, null));

                var eventArg = employees.ToIncomingEventArgs();

                // The service can send one row per employee and property, so creates and updates
                // are counted by distinct ID: three rows for one employee count as one.
                if (employees.Creates != null)
                    eventArg.Creates = (from c in employees.Creates select c.ID).Distinct().Count();

                if (employees.Updates != null)
                    eventArg.Updates = (from c in employees.Updates select c.ID).Distinct().Count();

                // Called before anything is written, so the counts describe the incoming batch,
                // not rows applied.
                callback(eventArg);

                // Deletes run first, then updates, then creates, all on one connection under
                // ReadCommitted.
                DataHelper.UnitOfWork(DB, conn =>
                {
                    DoDeletes(employees, conn);
                    DoUpdates(employees, conn);
                    DoCreates(employees, conn);

                    // An empty hash keeps the previous one, so the next pull asks from the same
                    // point.
                    if (!employees.Hash.IsEmpty())
                    {
                        conn.UpdateSetting(HASH_KEY, employees.Hash);
                    }
                }, IsolationLevel.ReadCommitted);

                op.CompleteWithMessage("C={Creates} U={Updates} D={Deletes}", eventArg.Creates, eventArg.Updates, eventArg.Deletes);
            }
        }

        /// <summary>
        /// One INSERT per distinct ID using the first row's fields, then one link per row including
        /// repeats, so an employee sent with three properties gets one row and three links.
        /// </summary>
        private void DoCreates(DataSyncResult<Employees.Api.Models.Employee> employees, System.Data.IDbConnection conn)
        {
            if (employees.Creates == null) return;

            (from x in employees.Creates.GroupBy(y => y.ID) select x.First()).Each(employee =>
               DataHelper.ExecuteNonQuery(conn,
                   SQL_INSERT,
                   DB.CreateParameter("@EmployeeID", employee.ID),
                   DB.CreateParameter("@FirstName", employee.FirstName),
                   DB.CreateParameter("@LastName", employee.LastName),
                   DB.CreateParameter("@Role", employee.Role),
                   DB.CreateParameter("@Phone", employee.Phone),
                   DB.CreateParameter("@EmergencyPhone1", employee.EmergencyPhone1),
                   DB.CreateParameter("@EmergencyPhone2", employee.EmergencyPhone2),
                   DB.CreateParameter("@EmergencyEmail", employee.EmergencyEmail),
                   DB.CreateParameter("@EmergencySms", employee.EmergencySms),
                   DB.CreateParameter("@TrDeviceAddress", employee.TrDeviceAddress),
                   DB.CreateParameter("@TrDeviceType", employee.TrDeviceType),
                   DB.CreateParameter("@PmDeviceAddress", employee.PmDeviceAddress),
                   DB.CreateParameter("@PmDeviceType", employee.PmDeviceType),
                   DB.CreateParameter("@IsPool", employee.IsPool),
                   DB.CreateParameter("@IsVendor", employee.IsVendor),
                   DB.CreateParameter("@IsAvailableTr", employee.IsAvailableTr),
                   DB.CreateParameter("@IsAvailablePm", employee.IsAvailablePm),
				   DB.CreateParameter("@IsAvailablePi", employee.IsAvailablePi)));


            employees.Creates.Each(employee => DataHelper.ExecuteNonQuery(conn, SQL_INSERT_EP,
                    DB.CreateParameter("@EmployeeID", employee.ID),
                    DB.CreateParameter("@PropertyID", employee.PropertyID)));
        }

        /// <summary>
        /// For each distinct ID the fields come from its first row and all its links are removed.
        /// Every removal finishes before any link is re-inserted; interleaving would let a later
        /// removal for the same ID erase links just added.
        /// </summary>
        private void DoUpdates(DataSyncResult<Employees.Api.Models.Employee> employees, System.Data.IDbConnection conn)
        {
            if (employees.Updates == null) return;

            (from x in employees.Updates.GroupBy(y => y.ID) select x.First()).Each(employee =>
            {
                // Update the employee properties
                DataHelper.ExecuteNonQuery(conn,SQL_UPDATE,
                    DB.CreateParameter("@EmployeeID", employee.ID),
                    DB.CreateParameter("@FirstName", employee.FirstName),
                    DB.CreateParameter("@LastName", employee.LastName),
                    DB.CreateParameter("@Role", employee.Role),
                    DB.CreateParameter("@Phone", employee.Phone),
                    DB.CreateParameter("@EmergencyPhone1", employee.EmergencyPhone1),
                    DB.CreateParameter("@EmergencyPhone2", employee.EmergencyPhone2),
                    DB.CreateParameter("@EmergencyEmail", employee.EmergencyEmail),
                    DB.CreateParameter("@EmergencySms", employee.EmergencySms),
                    DB.CreateParameter("@TrDeviceAddress", employee.TrDeviceAddress),
                    DB.CreateParameter("@TrDeviceType", employee.TrDeviceType),
                    DB.CreateParameter("@PmDeviceAddress", employee.PmDeviceAddress),
                    DB.CreateParameter("@PmDeviceType", employee.PmDeviceType),
                    DB.CreateParameter("@IsPool", employee.IsPool),
                    DB.CreateParameter("@IsVendor", employee.IsVendor),
                    DB.CreateParameter("@IsAvailableTr", employee.IsAvailableTr),
                    DB.CreateParameter("@IsAvailablePm", employee.IsAvailablePm),
					DB.CreateParameter("@IsAvailablePi", employee.IsAvailablePi));

                // Clear the employee property associations
                DataHelper.ExecuteNonQuery(conn, SQL_DELETE_EP, DB.CreateParameter("@EmployeeID", employee.ID));
            });

            // Insert the new property associations
            try
            {
				// One link per update row, so an employee sent with two properties ends with
				// exactly those two links. A row whose ID has no local employee still gets a link,
				// since its UPDATE matched nothing.
				employees.Updates.Each(employee =>
				{
					DataHelper.ExecuteNonQuery(conn, SQL_INSERT_EP,
						DB.CreateParameter("@EmployeeID", employee.ID),
						DB.CreateParameter("@PropertyID", employee.PropertyID));
				});
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Each ID removes the links and then the employee; an ID not stored locally affects no
        /// rows.
        /// </summary>
        private void DoDeletes(Employees.Api.Models.DataSyncResult<Employees.Api.Models.Employee> employees, System.Data.IDbConnection conn)
        {
            if (employees.Deletes == null) return;

            employees.Deletes.Each(id =>
            {
                DataHelper.ExecuteNonQuery(conn, SQL_DELETE, DB.CreateParameter("@EmployeeID", id));
            });
        }
    }
}
