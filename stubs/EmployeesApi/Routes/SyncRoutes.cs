// Stands in for the remote Employees API server: the data sync pulls (v1 {route}/sync, v2 sync/*).
using System;
using System.Collections.Generic;
using System.Linq;
using Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	/// <summary>
	/// Each pull returns DataSyncResult&lt;T&gt;: the rows the user sees now, diffed against the snapshot named by the
	/// hash sent (see <see cref="SyncEngine"/>). Visibility: reference data of the user's properties; work orders assigned
	/// to the user or the user's pools and still open, with their children; inspections assigned and open, with their
	/// templates and tasks.
	/// </summary>
	public static class SyncRoutes
	{
		public static void Map(Router r, Store s)
		{
			V1<Area>(r, s, "areas", u => s.Areas.Where(x => s.PropertyIDsOf(u).Contains(x.PropertyID))
				.Select(x => Row(s, "area", x.ID, x)));

			V1<Building>(r, s, "buildings", u => s.Buildings.Where(x => s.PropertyIDsOf(u).Contains(x.PropertyID))
				.Select(x => Row(s, "building", x.ID, x)));

			V1<Property>(r, s, "property", u => s.Properties.Where(x => s.PropertyIDsOf(u).Contains(x.ID))
				.Select(x => Row(s, "property", x.ID, x)));

			// One row per employee x property the user shares with it; the client fills PropertyEmployees from them.
			V1<Employee>(r, s, "employees", u =>
			{
				HashSet<int> mine = s.PropertyIDsOf(u);
				return s.Employees.SelectMany(e => e.PropertyIDs.Where(mine.Contains).Select(p =>
				{
					Employee row = Json.Copy(e.Employee);
					row.PropertyID = p;
					return Row(s, "employee", e.ID, row);
				}));
			});

			V1<WorkOrderTr>(r, s, "workordertr", u => s.MyTrs(u).Select(x => Row(s, "workordertr", x.ID, s.Enrich(x))));

			V1<WorkOrderPm>(r, s, "workorderpm", u => s.MyPms(u).Select(x => Row(s, "workorderpm", x.ID, s.Enrich(x))));

			V1<WoHistory>(r, s, "wohistory", u =>
			{
				HashSet<int> wos = MyWorkOrderIds(s, u);
				return s.Histories.Where(x => wos.Contains(x.WorkOrderID)).Select(x => Row(s, "wohistory", x.ID, s.Enrich(x)));
			});

			V1<Message>(r, s, "messages", u =>
			{
				List<WorkOrderTr> trs = s.MyTrs(u).ToList();
				HashSet<int> ids = new HashSet<int>(trs.Select(x => x.ID));
				HashSet<int> requests = new HashSet<int>(trs.Where(x => x.RequestID > 0).Select(x => x.RequestID));
				return s.Messages.Where(x => ids.Contains(x.WorkOrderID) || (x.RequestID > 0 && requests.Contains(x.RequestID)))
					.Select(x => Row(s, "message", x.ID, s.Enrich(x)));
			});

			V1<FileAttachment>(r, s, "fileattachments", u =>
			{
				HashSet<int> wos = MyWorkOrderIds(s, u);
				return s.FileAttachments.Where(x => wos.Contains(x.WorkOrderID)).Select(x => Row(s, "fileattachment", x.ID, x));
			});

			V1<PmTask>(r, s, "pmtasks", u =>
			{
				HashSet<int> pms = new HashSet<int>(s.MyPms(u).Select(x => x.ID));
				return s.PmTasks.Where(x => pms.Contains(x.WorkOrderID)).Select(x => Row(s, "pmtask", x.ID, s.Enrich(x)));
			});

			V1<GaugeReading>(r, s, "gaugereadings", u =>
			{
				HashSet<int> pms = new HashSet<int>(s.MyPms(u).Select(x => x.ID));
				return s.GaugeReadings.Where(x => pms.Contains(x.WorkOrderID)).Select(x => Row(s, "gaugereading", x.ID, x));
			});

			V1<PmScheduledItem>(r, s, "pmscheduleditems", u =>
			{
				HashSet<int> pms = new HashSet<int>(s.MyPms(u).Select(x => x.ID));
				return s.PmScheduledItems.Where(x => pms.Contains(x.WorkOrderID)).Select(x => Row(s, "pmscheduleditem", x.ID, x));
			});

			V1<EquipmentAttachment>(r, s, "equipmentattachments", u =>
			{
				HashSet<int> equipment = new HashSet<int>(s.MyPms(u).Select(x => x.EquipmentID));
				return s.EquipmentAttachments.Where(x => equipment.Contains(x.EquipmentID)).Select(x => Row(s, "equipmentattachment", x.ID, x));
			});

			V2<InspectionSM>(r, s, "inspections", u => s.MyInspections(u).Select(x => Row(s, "inspection", x.ID, x)));

			V2<TemplateSM>(r, s, "templates", u =>
			{
				HashSet<int> templates = new HashSet<int>(s.MyInspections(u).Select(x => x.TemplateId));
				return s.InspectionTemplates.Where(x => templates.Contains(x.ID)).Select(x => Row(s, "template", x.ID, x));
			});

			V2<InspectionTaskSM>(r, s, "tasks", u =>
			{
				HashSet<int> inspections = new HashSet<int>(s.MyInspections(u).Select(x => x.ID));
				return s.InspectionTasks.Where(x => inspections.Contains(x.InspectionId)).Select(x => Row(s, "inspectiontask", x.ID, x));
			});
		}

		private static SyncRow Row(Store s, string kind, int id, object item)
		{
			return new SyncRow(id, s.Version(kind, id), item);
		}

		private static HashSet<int> MyWorkOrderIds(Store s, EmployeeRecord u)
		{
			return new HashSet<int>(s.MyTrs(u).Select(x => x.ID).Concat(s.MyPms(u).Select(x => x.ID)));
		}

		private static void V1<T>(Router r, Store s, string route, Func<EmployeeRecord, IEnumerable<SyncRow>> visible)
		{
			r.Post(ApiRoot.V1, route + "/sync", c =>
			{
				string hash = c.Read<HashArgs>()?.Hash;
				return Result<T>(s.Sync.Diff<T>(route, c.UserID, hash, visible(c.User).ToList()));
			});
		}

		private static void V2<T>(Router r, Store s, string route, Func<EmployeeRecord, IEnumerable<SyncRow>> visible)
		{
			r.Post(ApiRoot.V2, "sync/" + route, c =>
			{
				string hash = c.ReadRawString();
				return Result<T>(s.Sync.Diff<T>("sync/" + route, c.UserID, hash, visible(c.User).ToList()));
			});
		}

		private static DataSyncResult<T> Result<T>(SyncDiff<T> diff)
		{
			return new DataSyncResult<T>
			{
				Hash = diff.Hash,
				Creates = diff.Creates.ToArray(),
				Updates = diff.Updates.ToArray(),
				Deletes = diff.Deletes.ToArray()
			};
		}
	}
}
