// Stands in for the remote Employees API server: work-order history (status actions), messages and file attachments.
using System;
using System.Linq;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	public static class WorkOrderItemRoutes
	{
		public static void Map(Router r, Store s)
		{
			// #34 a history event: this is how TR work orders move (accept, start, pending, close, reject, cancel...).
			r.Post(ApiRoot.V1, "wohistory", c =>
			{
				var h = c.Read<WoHistory>();
				if (h == null || (s.TrOf(h.WorkOrderID) == null && s.PmOf(h.WorkOrderID) == null))
					return Answers.Failed("WorkOrder", "The work order was not found.");
				if (h.Notes != null && h.Notes.Length > 500)
					return Answers.Failed("Notes", "Notes are limited to 500 characters.");

				h.ID = s.NextId("wohistory");
				h.EmployeeUpdatedID = h.EmployeeUpdatedID > 0 ? h.EmployeeUpdatedID : c.UserID;
				h.EmployeeID = h.EmployeeID > 0 ? h.EmployeeID : c.UserID;
				h.Date = h.Date == default(DateTime) ? DateTime.Now : h.Date;
				h.DateUpdated = DateTime.Now;
				s.Histories.Add(s.Enrich(h));
				s.Touch("wohistory", h.ID);
				Apply(s, h);
				return Answers.Saved(h.ID);
			});

			// #35, #36
			r.Get(ApiRoot.V1, "wohistory/workorders/{id:int}", c => s.Histories.Where(x => x.WorkOrderID == c.Id())
				.Select(s.Enrich).OrderByDescending(x => x.Date).ThenByDescending(x => x.ID).ToList());
			r.Get(ApiRoot.V1, "wohistory/timetaken/{id:int}", c => (decimal)s.Histories.Where(x => x.WorkOrderID == c.Id()).Sum(x => x.TimeTaken));

			// #37 a message about a work order (the real server e-mails it to the contact).
			r.Post(ApiRoot.V1, "messages", c =>
			{
				var m = c.Read<Message>();
				WorkOrderTr wo = m == null ? null : s.TrOf(m.WorkOrderID);
				if (wo == null && (m == null || m.RequestID <= 0))
					return Answers.Failed("WorkOrder", "The work order was not found.");
				if (string.IsNullOrWhiteSpace(m.Body) || m.Body.Length > 6500 || (m.Subject != null && m.Subject.Length > 512))
					return Answers.Failed("Body", "The message is empty or too long.");

				m.ID = s.NextId("message");
				m.EmployeeFromID = m.EmployeeFromID > 0 ? m.EmployeeFromID : c.UserID;
				if (wo != null)
				{
					m.RequestID = m.RequestID > 0 ? m.RequestID : wo.RequestID;
					m.ContactID = m.ContactID > 0 ? m.ContactID : wo.ContactID;
				}
				m.DateSent = m.DateSent == default(DateTime) ? DateTime.Now : m.DateSent;
				m.DateReceived = m.DateReceived == default(DateTime) ? m.DateSent : m.DateReceived;
				m.DateUpdated = DateTime.Now;
				s.Messages.Add(s.Enrich(m));
				s.Touch("message", m.ID);
				s.Record("message", c.UserID, m.ID, m.Subject);
				return Answers.Saved(m.ID);
			});

			// #38
			r.Get(ApiRoot.V1, "messages/workorder/{id:int}", c =>
			{
				WorkOrderTr wo = s.TrOf(c.Id());
				int request = wo?.RequestID ?? 0;
				var list = s.Messages.Where(x => x.WorkOrderID == c.Id() || (request > 0 && x.RequestID == request))
					.Select(s.Enrich).OrderByDescending(x => x.DateSent);
				return c.Query.Page(list, out int total);
			});

			// #39 upload: a form-data part named "" holding the FileAttachment JSON, then the "file" part.
			r.Post(ApiRoot.V1, "fileattachments", c =>
			{
				FilePart meta = c.Parts.FirstOrDefault(x => !x.IsFile);
				FilePart file = c.Parts.FirstOrDefault(x => x.IsFile);
				FileAttachment fa = meta == null ? null : Json.Parse<FileAttachment>(meta.Text);
				if (fa == null || file == null || (s.TrOf(fa.WorkOrderID) == null && s.PmOf(fa.WorkOrderID) == null))
					return Answers.Failed("WorkOrder", "The attachment or its work order is missing.");

				fa.ID = s.NextId("fileattachment");
				fa.FileName = System.IO.Path.GetFileName(fa.FileName ?? file.FileName);
				fa.FileSize = file.Content.Length;
				fa.DateUpdated = DateTime.Now;
				s.FileAttachments.Add(fa);
				s.Files["fileattachment:" + fa.ID] = new StoredFile { FileName = fa.FileName, Content = file.Content, ContentType = Answers.ContentTypeOf(fa.FileName) };
				s.Touch("fileattachment", fa.ID);
				return Answers.Saved(fa.ID);
			});

			// #40, #41
			r.Get(ApiRoot.V1, "fileattachments/download/{id:int}", c =>
				s.Files.TryGetValue("fileattachment:" + c.Id(), out StoredFile f) ? Answers.File(c.Http, f) : null);
			r.Get(ApiRoot.V1, "fileattachments/workorders/{id:int}", c => s.FileAttachments.Where(x => x.WorkOrderID == c.Id()).ToList());
		}

		public static WoHistory AddHistory(Store s, int workOrderID, WoHistoryEvent e, int employeeID, int updatedBy, string notes)
		{
			var h = new WoHistory
			{
				ID = s.NextId("wohistory"),
				WorkOrderID = workOrderID,
				Event = e,
				EmployeeID = employeeID,
				EmployeeUpdatedID = updatedBy,
				Notes = notes ?? string.Empty,
				Date = DateTime.Now,
				DateUpdated = DateTime.Now
			};
			s.Histories.Add(s.Enrich(h));
			s.Touch("wohistory", h.ID);
			return h;
		}

		/// <summary>What a history event does to its work order: status, assignee, dispatch and completion dates,
		/// PM task time. The changed work order is touched so the next pull sends it (or deletes it when it leaves the
		/// assignee's open work).</summary>
		public static void Apply(Store s, WoHistory h)
		{
			WorkOrderTr tr = s.TrOf(h.WorkOrderID);
			if (tr != null)
			{
				WorkOrderStatus before = tr.Status;
				int assignee = tr.EmployeeAssignedID;
				switch (h.Event)
				{
					case WoHistoryEvent.Accepted:
						tr.EmployeeAssignedID = h.EmployeeID;
						if (tr.Status == WorkOrderStatus.Open || tr.Status == WorkOrderStatus.AssignedToPool)
							tr.Status = WorkOrderStatus.Assigned;
						break;
					case WoHistoryEvent.Assigned:
						tr.EmployeeAssignedID = h.EmployeeID;
						tr.Status = s.EmployeeOf(h.EmployeeID)?.Employee.IsPool == true ? WorkOrderStatus.AssignedToPool : WorkOrderStatus.Assigned;
						tr.DateDispatched = DateTime.Now;
						break;
					case WoHistoryEvent.Dispatched:
						tr.DateDispatched = DateTime.Now;
						if (tr.Status == WorkOrderStatus.Open)
							tr.Status = WorkOrderStatus.Assigned;
						break;
					case WoHistoryEvent.Started:
						tr.Status = WorkOrderStatus.InProgress;
						break;
					case WoHistoryEvent.Pending:
						tr.Status = WorkOrderStatus.Pending;
						break;
					case WoHistoryEvent.Delayed:
						tr.Status = WorkOrderStatus.Delayed;
						break;
					case WoHistoryEvent.Completed:
						tr.Status = WorkOrderStatus.Completed;
						tr.DateCompleted = h.Date;
						break;
					case WoHistoryEvent.Closed:
						// A technician's close completes the work; a manager's close of completed work closes it.
						tr.Status = tr.Status == WorkOrderStatus.Completed ? WorkOrderStatus.Closed : WorkOrderStatus.Completed;
						tr.DateCompleted = tr.DateCompleted == default(DateTime) ? h.Date : tr.DateCompleted;
						break;
					case WoHistoryEvent.Cancelled:
						tr.Status = WorkOrderStatus.Cancelled;
						break;
					case WoHistoryEvent.Rejected:
					case WoHistoryEvent.Unassigned:
						tr.EmployeeAssignedID = 0;
						tr.Status = WorkOrderStatus.Open;
						tr.DateDispatched = Store.NotDispatched;
						break;
					case WoHistoryEvent.Reopened:
						tr.Status = WorkOrderStatus.Open;
						break;
				}
				if (tr.Status != before || tr.EmployeeAssignedID != assignee || h.Event == WoHistoryEvent.Dispatched)
				{
					tr.DateUpdated = DateTime.Now;
					s.Touch("workordertr", tr.ID);
				}
				return;
			}

			WorkOrderPm pm = s.PmOf(h.WorkOrderID);
			if (pm == null)
				return;
			switch (h.Event)
			{
				case WoHistoryEvent.Accepted:
				case WoHistoryEvent.Assigned:
					pm.EmployeeAssignedID = h.EmployeeID;
					pm.DateDispatched = DateTime.Now;
					break;
				case WoHistoryEvent.Rejected:
				case WoHistoryEvent.Unassigned:
					pm.EmployeeAssignedID = 0;
					pm.DateRejected = DateTime.Now;
					break;
				case WoHistoryEvent.Completed:
				case WoHistoryEvent.Closed:
					pm.DateCompleted = h.Date;
					break;
			}
			if (h.WoTaskId.HasValue && h.TimeTaken > 0 && s.PmTasks.FirstOrDefault(x => x.ID == h.WoTaskId.Value) is PmTask task)
			{
				task.TimeTaken += h.TimeTaken;
				task.DateUpdated = DateTime.Now;
				s.Touch("pmtask", task.ID);
			}
			pm.DateUpdated = DateTime.Now;
			s.Touch("workorderpm", pm.ID);
		}
	}
}
