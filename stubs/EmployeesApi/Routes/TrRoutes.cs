// Stands in for the remote Employees API server: TR work orders (lists, search, create, dispatch, leases, services).
using System;
using System.Collections.Generic;
using System.Linq;
using Mellatra.Employees.Api.Client.v2Models.Tr.Args;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	public static class TrRoutes
	{
		private static readonly WoHistoryEvent[] Escalations = { WoHistoryEvent.Escalated1, WoHistoryEvent.Escalated2, WoHistoryEvent.Escalated3 };

		public static void Map(Router r, Store s)
		{
			// #24 manager list tabs and #33 their counts.
			r.Get(ApiRoot.V1, "workordertr/outstanding", c => List(s, c, ListOf(s, c, "outstanding")));
			r.Get(ApiRoot.V1, "workordertr/scheduled", c => List(s, c, ListOf(s, c, "scheduled")));
			r.Get(ApiRoot.V1, "workordertr/todispatch", c => List(s, c, ListOf(s, c, "todispatch")));
			r.Get(ApiRoot.V1, "workordertr/escalated", c => List(s, c, ListOf(s, c, "escalated")));
			r.Get(ApiRoot.V1, "workordertr/toclose", c => List(s, c, ListOf(s, c, "toclose")));

			r.Get(ApiRoot.V1, "mobile/counts/{id:int}", c => new MobileCounts
			{
				TrOutstanding = ListOf(s, c, "outstanding", c.Id()).Count(),
				TrScheduled = ListOf(s, c, "scheduled", c.Id()).Count(),
				TrRequiresDispatch = ListOf(s, c, "todispatch", c.Id()).Count(),
				TrEscalated = ListOf(s, c, "escalated", c.Id()).Count(),
				TrCompleted = ListOf(s, c, "toclose", c.Id()).Count()
			});

			// #25 search over the user's properties; closed ones only when asked.
			r.Get(ApiRoot.V1, "workordertr/search", c =>
			{
				QueryArgs q = c.Query;
				bool includeClosed = q.Bool("includeclosed");
				IEnumerable<WorkOrderTr> found = InScope(s, c, q.PropertyID)
					.Where(x => includeClosed || Store.IsOpen(x.Status))
					.Where(x => q.Int("buildingid") <= 0 || x.BuildingID == q.Int("buildingid"))
					.Where(x => q.Int("areaid") <= 0 || x.AreaID == q.Int("areaid"))
					.Where(x => q.Int("contactid") <= 0 || x.ContactID == q.Int("contactid"))
					.Where(x => q.Int("tenantid") <= 0 || x.TenantID == q.Int("tenantid"))
					.Where(x => q.Int("requesttypeid") <= 0 || x.RequestTypeID == q.Int("requesttypeid"))
					.Where(x => QueryArgs.Like(x.PropertyName, q.Text("propertyname")))
					.Where(x => QueryArgs.Like(x.BuildingName, q.Text("buildingname")))
					.Where(x => QueryArgs.Like(x.ContactName, q.Text("contactname")))
					.Where(x => QueryArgs.Like(x.TenantName, q.Text("tenantname")))
					.Where(x => QueryArgs.Like(x.Floor, q.Text("floor")))
					.Where(x => QueryArgs.Like(x.Suite, q.Text("suite")))
					.Where(x => QueryArgs.Like(x.RequestTypeDescription, q.Text("requesttypedescription")));
				return List(s, c, found);
			});

			// #26, #27
			r.Get(ApiRoot.V1, "workordertr/retrieve/{id:int}", c =>
			{
				WorkOrderTr wo = s.TrOf(c.Id());
				return wo == null ? null : s.Enrich(wo);
			});
			r.Get(ApiRoot.V1, "workordertr/display/{displayId}", c =>
			{
				string display = c.Route("displayId");
				return s.WorkOrdersTr.FirstOrDefault(x => string.Equals(x.DisplayID, display, StringComparison.OrdinalIgnoreCase))?.ID ?? 0;
			});

			// #28 create (v2). The assignee is set afterwards through assignanddispatch.
			r.Post(ApiRoot.V2, "tr/wo", c =>
			{
				var args = c.Read<WoCreateArgs>();
				Area area = args == null ? null : s.AreaOf(args.AreaId);
				if (area == null || !c.User.PropertyIDs.Contains(area.PropertyID))
					return Answers.Failed2("AreaId", "Select a location at one of your properties.");
				if (string.IsNullOrWhiteSpace(args.Instructions))
					return Answers.Failed2("Instructions", "Instructions are required.");

				var wo = new WorkOrderTr
				{
					ID = s.NextId("workorder"),
					RequestID = s.NextId("request"),
					DisplayID = s.NextId("displayid").ToString(),
					Instructions = args.Instructions,
					Status = WorkOrderStatus.Open,
					Priority = args.Priority,
					RequestTypeID = args.RequestTypeId ?? 0,
					AreaID = args.AreaId,
					TenantID = args.TenantId ?? 0,
					ContactID = args.ContactId ?? 0,
					DateScheduled = args.DateScheduled ?? DateTime.Now,
					DateDispatched = Store.NotDispatched,
					EmployeeAssignedID = args.EmployeeAssignedId ?? 0,
					DateUpdated = DateTime.Now
				};
				s.WorkOrdersTr.Add(wo);
				s.Enrich(wo);
				s.Touch("workordertr", wo.ID);
				WorkOrderItemRoutes.AddHistory(s, wo.ID, WoHistoryEvent.WorkOrderCreated, args.EmployeeRequestedId ?? c.UserID, c.UserID, args.Title);

				if (args.InspectionTaskId.HasValue && s.InspectionTaskOf(args.InspectionTaskId.Value) is var task && task != null)
				{
					task.WorkOrderId = wo.ID;
					task.DateUpdated = DateTimeOffset.Now;
					s.Touch("inspectiontask", task.ID);
				}
				if (wo.EmployeeAssignedID > 0)
					Dispatch(s, c, wo, wo.EmployeeAssignedID, args.Instructions);
				return Answers.Saved2(wo.ID);
			});

			// #29 assign and dispatch (the real server then pushes the work order to the technician).
			r.Post(ApiRoot.V1, "workordertr/assignanddispatch", c =>
			{
				var args = c.Read<DispatchArgs>();
				WorkOrderTr wo = args == null ? null : s.TrOf(args.WorkOrderID);
				if (wo == null)
					return Answers.Failed("WorkOrder", "The work order was not found.");
				if (wo.Status == WorkOrderStatus.Cancelled)
					return Answers.Failed("WorkOrderCancelled", "The work order was cancelled.");
				if (s.EmployeeOf(args.EmployeeID) == null)
					return Answers.Failed("WoDispatchFailed", "The employee was not found.");

				Dispatch(s, c, wo, args.EmployeeID, args.Instructions);
				return Answers.Saved(wo.ID);
			});

			// #30-32 lease and invoice flags.
			r.Post(ApiRoot.V1, "workordertr/updatelease", c =>
			{
				var args = c.Read<LeaseArgs>();
				WorkOrderTr wo = args == null ? null : s.TrOf(args.WorkOrderID);
				LeaseRecord lease = args == null ? null : s.Leases.FirstOrDefault(x => x.Lease.ID == args.LeaseID);
				if (wo == null || lease == null)
					return Answers.Failed("WorkOrder", "The work order or lease was not found.");
				wo.LeaseID = lease.Lease.ID;
				wo.MissingLease = BillingRuleLevel.None;
				wo.InactiveLease = lease.Lease.IsActive ? BillingRuleLevel.None : wo.InactiveLease;
				return Changed(s, wo);
			});
			r.Post(ApiRoot.V1, "workordertr/resetlease", c =>
			{
				WorkOrderTr wo = s.TrOf(c.ReadInt());
				if (wo == null)
					return Answers.Failed("WorkOrder", "The work order was not found.");
				wo.LeaseID = 0;
				return Changed(s, wo);
			});
			r.Post(ApiRoot.V1, "workordertr/updatependinginvoice", c =>
			{
				WorkOrderTr wo = s.TrOf(c.ReadInt());
				if (wo == null)
					return Answers.Failed("WorkOrder", "The work order was not found.");
				wo.IsPendingInvoice = false;
				return Changed(s, wo);
			});

			// #42-47 services of a work order (v2).
			r.Get(ApiRoot.V2, "tr/wo/{id:int}/services", c => s.WorkOrderServices.Where(x => x.WorkOrderID == c.Id()).ToList());
			r.Get(ApiRoot.V2, "tr/wo/{id:int}/services/count", c => s.WorkOrderServices.Count(x => x.WorkOrderID == c.Id()));
			r.Get(ApiRoot.V2, "tr/woservices/{id:int}", c => s.WorkOrderServices.FirstOrDefault(x => x.ID == c.Id()));
			r.Post(ApiRoot.V2, "tr/woservices", c => SaveService(s, c.Read<WorkOrderService>()));
			r.Delete(ApiRoot.V2, "tr/woservices/{id:int}", c =>
			{
				WorkOrderService wos = s.WorkOrderServices.FirstOrDefault(x => x.ID == c.Id());
				if (wos == null)
					return Answers.Failed2("ID", "The service line was not found.");
				s.WorkOrderServices.Remove(wos);
				return Answers.Saved2(wos.ID);
			});
			r.Get(ApiRoot.V2, "tr/wo/{id:int}/marknonbillable", c =>
			{
				WorkOrderTr wo = s.TrOf(c.Id());
				if (wo == null)
					return Answers.Failed2("WorkOrderID", "The work order was not found.");
				foreach (WorkOrderService wos in s.WorkOrderServices.Where(x => x.WorkOrderID == wo.ID))
					wos.IsBillable = false;
				// With no lines yet, the work order gets one empty non-billable line, so it counts as serviced.
				if (!s.WorkOrderServices.Any(x => x.WorkOrderID == wo.ID))
					s.WorkOrderServices.Add(new WorkOrderService { ID = s.NextId("woservice"), WorkOrderID = wo.ID, Description = "No billable services", Quantity = 1 });
				wo.IsPendingInvoice = false;
				s.Touch("workordertr", wo.ID);
				return Answers.Saved2(wo.ID);
			});
			r.Post(ApiRoot.V2, "tr/services/search", c =>
			{
				// The whole catalogue that matches the text: the app splits it into the request type's and all others.
				var q = c.Read<ServiceQuery>() ?? new ServiceQuery();
				return s.Services
					.Where(x => QueryArgs.Like(x.Description, q.SearchText))
					.OrderBy(x => x.Description)
					.ToList();
			});

			// #49-52 leases.
			r.Get(ApiRoot.V2, "tenants/{id:int}/leasecount", c => s.Leases.Count(x => x.TenantID == c.Id()));
			r.Get(ApiRoot.V2, "tenants/{id:int}/leases", c => s.Leases.Where(x => x.TenantID == c.Id()).Select(x => x.Lease).ToList());
			r.Get(ApiRoot.V2, "leases/tenant/{id:int}", c => s.Leases.Where(x => x.TenantID == c.Id()).Select(x => x.Lease).ToList());
			r.Get(ApiRoot.V1, "lease/retrieve/{id:int}", c => s.Leases.FirstOrDefault(x => x.Lease.ID == c.Id())?.Lease);
		}

		/// <summary>Assigns, dispatches and records it (history event, and the push the real server would send).</summary>
		public static void Dispatch(Store s, Call c, WorkOrderTr wo, int employeeID, string instructions)
		{
			EmployeeRecord e = s.EmployeeOf(employeeID);
			wo.EmployeeAssignedID = employeeID;
			wo.Status = e != null && e.Employee.IsPool ? WorkOrderStatus.AssignedToPool : WorkOrderStatus.Assigned;
			wo.DateDispatched = DateTime.Now;
			wo.DateUpdated = DateTime.Now;
			s.Touch("workordertr", wo.ID);
			WorkOrderItemRoutes.AddHistory(s, wo.ID, WoHistoryEvent.Dispatched, employeeID, c.UserID, instructions);
			s.Record("dispatch", employeeID, wo.ID, instructions);
		}

		private static object Changed(Store s, WorkOrderTr wo)
		{
			wo.DateUpdated = DateTime.Now;
			s.Touch("workordertr", wo.ID);
			return Answers.Saved(wo.ID);
		}

		private static object SaveService(Store s, WorkOrderService wos)
		{
			if (wos == null || s.TrOf(wos.WorkOrderID) == null)
				return Answers.Failed2("WorkOrderID", "The work order was not found.");
			Service service = s.Services.FirstOrDefault(x => x.ID == wos.ServiceID);
			if (service == null)
				return Answers.Failed2("ServiceID", "The service was not found.");
			if (wos.Comment != null && wos.Comment.Length > 1024)
				return Answers.Failed2("Comment", "The comment is too long.");

			wos.Description = wos.Description ?? service.Description;
			wos.ServiceIsBillable = service.IsBillable;
			wos.ServiceLabourAmount = service.LabourAmount;
			wos.ServiceLabourTaxRate = service.LabourTaxRate;
			wos.ServiceMaterialAmount = service.MaterialAmount;
			wos.ServiceMaterialTaxRate = service.MaterialTaxRate;
			wos.ServiceAdminAmount = service.AdminAmount;
			wos.ServiceAdminTaxRate = service.AdminTaxRate;
			wos.ServiceMarkupAmount = service.MarkupAmount;
			wos.ServiceMarkupTaxRate = service.MarkupTaxRate;
			wos.IsAdminFixed = service.AdminFixed;
			wos.IsMarkupFixed = service.MarkupFixed;
			// The app computes the quantity, the amounts and their taxes (billing workflow, tax-exempt tenants): kept as sent.

			WorkOrderService existing = wos.ID > 0 ? s.WorkOrderServices.FirstOrDefault(x => x.ID == wos.ID) : null;
			if (existing != null)
				s.WorkOrderServices.Remove(existing);
			else
				wos.ID = s.NextId("woservice");
			s.WorkOrderServices.Add(wos);
			return Answers.Saved2(wos.ID);
		}

		/// <summary>TR work orders at the user's properties (or the one property asked for).</summary>
		private static IEnumerable<WorkOrderTr> InScope(Store s, Call c, int propertyID)
		{
			HashSet<int> props = s.PropertyIDsOf(c.User);
			return s.WorkOrdersTr.Select(s.Enrich)
				.Where(x => props.Contains(x.PropertyID) && (propertyID <= 0 || x.PropertyID == propertyID));
		}

		private static IEnumerable<WorkOrderTr> ListOf(Store s, Call c, string list, int? propertyID = null)
		{
			DateTime now = DateTime.Now;
			IEnumerable<WorkOrderTr> wos = InScope(s, c, propertyID ?? c.Query.PropertyID);
			switch (list)
			{
				case "outstanding":
					return wos.Where(x => Store.IsOpen(x.Status));
				case "scheduled":
					return wos.Where(x => Store.IsOpen(x.Status) && x.DateScheduled > now);
				case "todispatch":
					return wos.Where(x => Store.IsOpen(x.Status) && (x.EmployeeAssignedID <= 0 || x.DateDispatched <= Store.NotDispatched));
				case "escalated":
					return wos.Where(x => Store.IsOpen(x.Status)
						&& s.Histories.Any(h => h.WorkOrderID == x.ID && Escalations.Contains(h.Event)));
				default:
					return wos.Where(x => x.Status == WorkOrderStatus.Completed);
			}
		}

		private static QueryResult<WorkOrderTr> List(Store s, Call c, IEnumerable<WorkOrderTr> wos)
		{
			if (!c.Query.OrderBy.Any())
				wos = wos.OrderByDescending(x => x.Priority).ThenBy(x => x.DateScheduled);
			List<WorkOrderTr> page = c.Query.Page(wos, out int total);
			return new QueryResult<WorkOrderTr> { Total = total, Results = page.ToArray() };
		}
	}
}
