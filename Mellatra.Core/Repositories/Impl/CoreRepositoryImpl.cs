/*
 * Answers questions about the local database: whether a work order or inspection is stored
 * locally, which property features are enabled, and whether an employee is the current user or in
 * that user's pools. It also issues negative IDs for records created offline. The first call finds
 * the lowest negative ID already used across five tables, and every call then decrements a shared
 * counter from that point.
 */
using System.Linq;
using System.Data;
using System.Linq.Expressions;
using System.Threading;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.ViewModels;
using Mellatra.Core.Services;
using Mellatra.Core.Sql;

namespace Mellatra.Core.Repositories.Impl
{
	public class CoreRepositoryImpl : ICoreRepository
	{
		private readonly IDatabaseProvider databaseProvider;
		private readonly ISettingsProvider settingsProvider;

		/// <summary>
		/// Each statement yields the smallest negative ID in one table, or 0 when it has none, so
		/// the starting value is never positive.
		/// </summary>
		const string START = @"
SELECT IFNULL(MIN(FileAttachmentID), 0) FROM FileAttachments WHERE FileAttachmentId < 0;
SELECT IFNULL(MIN(WoHistoryID), 0) FROM WoHistory WHERE WoHistoryID < 0;
SELECT IFNULL(MIN(MessageID), 0) FROM Messages WHERE MessageID < 0;
SELECT IFNULL(MIN(HistoryId), 0) FROM InspectionHistory WHERE HistoryID < 0;
SELECT IFNULL(MIN(AttachmentId), 0) FROM InspectionTaskAttachment WHERE AttachmentId < 0;";

		/// <summary>
		/// Used when no property is given: each flag is true when any property has it enabled.
		/// </summary>
		const string SQL_PROPERTY_PERM_ALL = @"SELECT EXISTS (SELECT * FROM Properties WHERE HasTR = 1) as HasTR, EXISTS (SELECT * FROM Properties WHERE HasPM = 1) as HasPM, EXISTS (SELECT * FROM Properties WHERE HasInspections = 1) as HasInspections";
		const string SQL_PROPERTY_PERM_ID = @"SELECT HasTR, HasPM, HasInspections FROM Properties WHERE PropertyID = @PropertyID";

		const string WO_TR_COUNT = @"SELECT COUNT(*) FROM WorkOrderTr WHERE WorkOrderID = @WorkOrderID";
		const string WO_PM_COUNT = @"SELECT COUNT(*) FROM WorkOrderPm WHERE WorkOrderID = @WorkOrderID";
		const string CHECK_LOCAL_INSPECTION = @"SELECT COUNT(*) FROM Inspection WHERE InspectionID = @InspectionID";

		public CoreRepositoryImpl() : this(AppGlobal.DatabaseProvider, AppGlobal.SettingsProvider)
		{

		}
	
		public CoreRepositoryImpl(IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider)
		{
			this.databaseProvider = databaseProvider;
			this.settingsProvider = settingsProvider;
		}

		public bool IsTrWorkOrderLocal(int workOrderID)
		{
			var count = DataHelper.ExecuteCount(databaseProvider, WO_TR_COUNT, databaseProvider.CreateParameter("@WorkOrderID", workOrderID));
			// Only exactly one matching row counts as local; zero rows, or more than one, return
			// false.
			return count == 1;
		}

		public bool IsPMWorkOrderLocal(int workOrderID)
		{
			var count = DataHelper.ExecuteCount(databaseProvider, WO_PM_COUNT, databaseProvider.CreateParameter("@WorkOrderID", workOrderID));
			return count == 1;
		}

		public bool IsInspectionLocal(int inspectionId)
		{
			var count = DataHelper.ExecuteCount(databaseProvider, CHECK_LOCAL_INSPECTION, databaseProvider.CreateParameter("@InspectionID", inspectionId));
			return count == 1;
		}

		public bool IsUserOrInUsersPool(int employeeID)
		{
			var curId = AppGlobal.User.EmployeeID;
			if (curId == employeeID)
				return true;

			var pools = AppGlobal.User.Pools;
			// A user whose Pools is null has no pools, so only a match on the user's own ID
			// returns true.
			return pools != null && pools.Any(x => x == employeeID);
		}

		public PropertyPermissionSet GetPermissions(int propertyID)
		{
			// A propertyID of 0 asks for permissions across all properties instead of one
			// property.
			if (propertyID == 0)
				return DataHelper.GetObject<PropertyPermissionSet>(databaseProvider, SQL_PROPERTY_PERM_ALL);
			else
				return DataHelper.GetObject<PropertyPermissionSet>(databaseProvider, SQL_PROPERTY_PERM_ID, databaseProvider.CreateParameter("@PropertyID", propertyID));
		}

		private readonly object syncLock = new object();
		private bool isInit;
		/// <summary>
		/// Starts at 0 and only moves down, so the counter stays at or below every negative ID
		/// already stored.
		/// </summary>
		private int currentID;

		public int GetNextOfflineIdentifier()
		{
			// Double-checked locking makes the startup query run only once, even when several
			// threads make their first call together.
			if (!isInit)
			{
				lock (syncLock)
				{
					if (!isInit)
					{
						using (var r = DataHelper.ExecuteReader(databaseProvider, START))
						{
							do
							{
								if (r.Read())
								{
									var val = r.GetInt32(0);
									// Keeps the minimum over all five result sets: with minimums
									// -5, 0 and -12, currentID becomes -12, and the first call
									// returns -13.
									if (val < currentID)
									{
										currentID = val;
									}
								}
							}
							while (r.NextResult());
						}

						isInit = true;
					}
				}
			}

			// Interlocked.Decrement gives concurrent callers distinct values without holding the
			// lock.
			return Interlocked.Decrement(ref currentID);
		}
	}
}
