// Stands in for the remote Employees API server: PM work orders (complete, update, create, dispatch, impairments).
using System;
using System.Collections.Generic;
using System.Linq;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	public static class PmRoutes
	{
		public static void Map(Router r, Store s)
		{
			// #53 complete (pushed from the device): store what was done, then the work order leaves the open work.
			r.Post(ApiRoot.V1, "workorderpm/complete", c =>
			{
				var done = c.Read<WoPmComplete>();
				WorkOrderPm wo = done == null ? null : s.PmOf(done.WorkOrderID);
				if (wo == null)
					return Answers.Failed("WorkOrder", "The work order was not found.");
				if (wo.DateCompleted != null)
					return Answers.Failed("WorkOrder", "The work order is already completed.");

				StoreChildren(s, done);
				wo.Notes = done.Notes;
				wo.NotifySupervisor = done.NotifySupervisor;
				wo.DateCompleted = done.DateCompleted == default(DateTime) ? DateTime.Now : done.DateCompleted;
				wo.DateUpdated = DateTime.Now;
				s.Touch("workorderpm", wo.ID);
				WorkOrderItemRoutes.AddHistory(s, wo.ID, WoHistoryEvent.Completed, c.UserID, c.UserID, done.Notes);
				if (done.NotifySupervisor)
					s.Record("notifysupervisor", c.UserID, wo.ID, done.Notes);
				return Answers.Saved(wo.ID);
			});

			// #54 save tasks, lines, items and gauges before a reassignment.
			r.Post(ApiRoot.V1, "workorderpm/updateTasksItemsGauges", c =>
			{
				var update = c.Read<WoPmUpdate>();
				if (update == null || s.PmOf(update.WorkOrderID) == null)
					return Answers.Failed("WorkOrder", "The work order was not found.");
				StoreChildren(s, update);
				return Answers.Saved(update.WorkOrderID);
			});

			// #55 assign and dispatch (the real server pushes to the technician).
			r.Post(ApiRoot.V1, "workorderpm/assignanddispatch", c => Dispatch(s, c));
			r.Post(ApiRoot.V1, "workorderpm/assignwoanddispatch", c => Dispatch(s, c));

			// #56 an action on a PM work order (assign, reject, notes...).
			r.Post(ApiRoot.V1, "workorderpm/saveaction", c =>
			{
				var args = c.Read<WoPmActionArgs>();
				if (args == null || s.PmOf(args.WorkOrderId) == null)
					return Answers.Failed("WorkOrder", "The work order was not found.");
				if (args.Notes != null && args.Notes.Length > 2048)
					return Answers.Failed("Notes", "Notes are limited to 2048 characters.");
				WoHistory h = WorkOrderItemRoutes.AddHistory(s, args.WorkOrderId, args.Event, args.EmployeeId, c.UserID, args.Notes);
				WorkOrderItemRoutes.Apply(s, h);
				return Answers.Saved(args.WorkOrderId);
			});

			// #57 create an on-demand PM work order for a piece of equipment.
			r.Post(ApiRoot.V1, "workorderpm", c =>
			{
				var wo = c.Read<WorkOrderPm>();
				Equipment eq = wo == null ? null : s.EquipmentOf(wo.EquipmentID);
				if (eq == null)
					return Answers.Failed("EquipmentID", "The equipment was not found.");
				if (string.IsNullOrWhiteSpace(wo.Title) || wo.Title.Length > 50)
					return Answers.Failed("Title", "A task name of up to 50 characters is required.");
				if (s.Trades.All(x => x.ID != wo.TradeID))
					return Answers.Failed("TradeID", "The trade was not found.");

				wo.ID = s.NextId("workorder");
				wo.DisplayID = s.NextId("displayid").ToString();
				wo.AreaID = eq.AreaID;
				wo.DateScheduled = wo.DateScheduled == default(DateTime) ? DateTime.Now : wo.DateScheduled;
				wo.DateDispatched = wo.EmployeeAssignedID > 0 && wo.ImmediateDispatch ? DateTime.Now : Store.NotDispatched;
				wo.DateCompleted = null;
				wo.DateRejected = null;
				wo.Reason = wo.Reason ?? "On demand";
				wo.DateUpdated = DateTime.Now;
				s.WorkOrdersPm.Add(wo);
				s.Enrich(wo);
				s.Touch("workorderpm", wo.ID);

				int taskId = s.NextId("pmtask");
				s.PmTasks.Add(new PmTask
				{
					ID = taskId,
					WorkOrderID = wo.ID,
					Description = wo.Title,
					Instructions = wo.Instructions,
					TaskLines = new[] { new PmTaskLine { ID = s.NextId("pmtaskline"), TaskID = taskId, Detail = "Work done", Type = "C" } },
					DateUpdated = DateTime.Now
				});
				s.PmTaskMinutes[taskId] = wo.MinutesEstimated;
				s.Touch("pmtask", taskId);
				WorkOrderItemRoutes.AddHistory(s, wo.ID, WoHistoryEvent.WorkOrderCreated, c.UserID, c.UserID, wo.Title);
				if (wo.EmployeeAssignedID > 0)
				{
					WorkOrderItemRoutes.AddHistory(s, wo.ID, WoHistoryEvent.Assigned, wo.EmployeeAssignedID, c.UserID, null);
					if (wo.ImmediateDispatch)
						s.Record("dispatch", wo.EmployeeAssignedID, wo.ID, wo.Title);
				}
				return Answers.Saved(wo.ID);
			});

			// #58, #59a, #59b
			r.Get(ApiRoot.V1, "workorderpm/trades", c => s.Trades.OrderBy(x => x.Description).ToList());
			r.Get(ApiRoot.V1, "workorderpm/equipments/{id:int}", c => s.Equipment
				.Where(x => x.IsActive && s.AreaOf(x.AreaID)?.BuildingID == c.Id())
				.Select(s.Brief)
				.OrderBy(x => x.Description).ToList());
			r.Get(ApiRoot.V1, "workorderpm/references/{id:int}", c =>
			{
				WorkOrderPm wo = s.PmOf(c.Id());
				return (wo == null ? null : s.EquipmentOf(wo.EquipmentID))?.References ?? new EquipmentReference[0];
			});

			// #59c-d impairment timer of a PM task.
			r.Get(ApiRoot.V1, "workorderpm/impairmentstatus/{id:int}", c =>
			{
				PmTask task = s.PmTasks.FirstOrDefault(x => x.ID == c.Id());
				return task == null ? null : new ImpairmentStatusArgs { Status = task.ImpairmentStatus, DateToCompleteImpairment = task.DateToCompleteImpairment };
			});
			r.Post(ApiRoot.V1, "workorderpm/startimpairmenttimer/{id:int}", c => Timer(s, c.Id(), start: true));
			r.Post(ApiRoot.V1, "workorderpm/stopimpairmenttimer/{id:int}", c => Timer(s, c.Id(), start: false));

			// #59e readings of one gauge over past work orders.
			r.Get(ApiRoot.V1, "gaugereadings/history", c => s.GaugeReadings
				.Where(x => x.GaugeId == c.Query.Int("gaugeid") && x.Value.HasValue)
				.OrderByDescending(x => x.DateReadingTaken)
				.Select(x =>
				{
					// each past reading names the work order it was taken on
					GaugeReading reading = Infrastructure.Json.Copy(x);
					reading.DisplayId = s.PmOf(x.WorkOrderID)?.DisplayID ?? x.DisplayId;
					return reading;
				}).ToList());

			// #72 turn a PM schedule's virtual work order into a real one, dispatched to the employee who asked for it.
			r.Post(ApiRoot.V1, "virtualworkorder/generaterealwo", c =>
			{
				var args = Newtonsoft.Json.Linq.JObject.Parse(string.IsNullOrWhiteSpace(c.Body) ? "{}" : c.Body);
				int scheduleId = (int?)args.GetValue("scheduleId", StringComparison.OrdinalIgnoreCase) ?? 0;
				DateTime date = (DateTime?)args.GetValue("scheduleDate", StringComparison.OrdinalIgnoreCase) ?? DateTime.Now;
				EquipmentSchedule schedule = s.EquipmentSchedules.FirstOrDefault(x => x.ID == scheduleId);
				Equipment eq = schedule == null ? null : s.EquipmentOf(schedule.EquipmentID);
				if (eq == null)
					return Answers.Failed("GenerateRealWorkOrderFailed", "The schedule was not found.");

				var wo = new WorkOrderPm
				{
					ID = s.NextId("workorder"),
					DisplayID = s.NextId("displayid").ToString(),
					Title = schedule.Title,
					Instructions = schedule.Instructions,
					Priority = schedule.Priority,
					TradeID = schedule.TradeID,
					EquipmentID = eq.ID,
					AreaID = eq.AreaID,
					EmployeeAssignedID = c.UserID,
					DateScheduled = date,
					DateDispatched = DateTime.Now,
					Reason = schedule.Frequency,
					DateUpdated = DateTime.Now
				};
				s.WorkOrdersPm.Add(s.Enrich(wo));
				s.Touch("workorderpm", wo.ID);
				foreach (WorkOrderTask t in schedule.Tasks)
				{
					int taskId = s.NextId("pmtask");
					s.PmTasks.Add(new PmTask
					{
						ID = taskId,
						WorkOrderID = wo.ID,
						Description = t.Description,
						TaskLines = new[] { new PmTaskLine { ID = s.NextId("pmtaskline"), TaskID = taskId, Detail = t.Description, Type = "C" } },
						DateUpdated = DateTime.Now
					});
					s.PmTaskMinutes[taskId] = t.MinutesEstimated;
					s.Touch("pmtask", taskId);
				}
				s.EquipmentSchedules.Remove(schedule);
				WorkOrderItemRoutes.AddHistory(s, wo.ID, WoHistoryEvent.WorkOrderCreated, c.UserID, c.UserID, schedule.Title);
				return Answers.Saved(wo.ID);
			});
		}

		private static object Dispatch(Store s, Call c)
		{
			var args = c.Read<DispatchArgs>();
			WorkOrderPm wo = args == null ? null : s.PmOf(args.WorkOrderID);
			if (wo == null)
				return Answers.Failed("WorkOrder", "The work order was not found.");
			if (s.EmployeeOf(args.EmployeeID) == null)
				return Answers.Failed("WoDispatchFailed", "The employee was not found.");

			wo.EmployeeAssignedID = args.EmployeeID;
			wo.DateDispatched = DateTime.Now;
			wo.DateRejected = null;
			wo.DateUpdated = DateTime.Now;
			s.Touch("workorderpm", wo.ID);
			WorkOrderItemRoutes.AddHistory(s, wo.ID, WoHistoryEvent.Dispatched, args.EmployeeID, c.UserID, args.Instructions);
			s.Record("dispatch", args.EmployeeID, wo.ID, args.Instructions);
			return Answers.Saved(wo.ID);
		}

		/// <summary>Keeps what the device sends for a PM: task time, line values, item states, gauge readings.</summary>
		private static void StoreChildren(Store s, WoPmUpdate update)
		{
			foreach (PmTask sent in update.Tasks ?? new PmTask[0])
			{
				PmTask task = s.PmTasks.FirstOrDefault(x => x.ID == sent.ID && x.WorkOrderID == update.WorkOrderID);
				if (task == null)
					continue;
				task.TimeTaken = sent.TimeTaken;
				task.EmployeeID = sent.EmployeeID > 0 ? sent.EmployeeID : task.EmployeeID;
				task.DateUpdated = DateTime.Now;
				s.Touch("pmtask", task.ID);
			}

			foreach (PmTaskLine sent in update.TaskLines ?? new PmTaskLine[0])
			{
				PmTask task = s.PmTasks.FirstOrDefault(x => x.ID == sent.TaskID && x.WorkOrderID == update.WorkOrderID);
				PmTaskLine line = task?.TaskLines.FirstOrDefault(x => x.ID == sent.ID);
				if (line == null)
					continue;
				line.CheckingValue = sent.CheckingValue;
				line.ReadingValue = sent.ReadingValue;
				task.DateUpdated = DateTime.Now;
				s.Touch("pmtask", task.ID);
			}

			foreach (PmScheduledItem sent in update.ScheduledItems ?? new PmScheduledItem[0])
			{
				PmScheduledItem item = s.PmScheduledItems.FirstOrDefault(x => x.ID == sent.ID && x.WorkOrderID == update.WorkOrderID);
				if (item == null)
					continue;
				item.State = sent.State;
				item.DateUpdated = DateTime.Now;
				s.Touch("pmscheduleditem", item.ID);
			}

			foreach (GaugeReading sent in update.GaugeReadings ?? new GaugeReading[0])
			{
				GaugeReading reading = s.GaugeReadings.FirstOrDefault(x => x.ID == sent.ID && x.WorkOrderID == update.WorkOrderID);
				if (reading == null)
					continue;
				reading.Value = sent.Value;
				reading.DateReadingTaken = sent.DateReadingTaken ?? (sent.Value.HasValue ? DateTime.Now : (DateTime?)null);
				reading.IsMissingValue = !sent.Value.HasValue;
				reading.DateUpdated = DateTime.Now;
				s.Touch("gaugereading", reading.ID);
			}
		}

		private static ImpairmentStatusResult Timer(Store s, int taskId, bool start)
		{
			PmTask task = s.PmTasks.FirstOrDefault(x => x.ID == taskId);
			if (task == null || !task.IsImpairment)
				return new ImpairmentStatusResult { Success = false, Errors = new Dictionary<string, string> { { "Task", "Not an impairment task." } } };

			if (start)
			{
				task.ImpairmentStatus = ImpairmentStatus.Started;
				int value = task.ImpairmentCompleteTimerValue > 0 ? task.ImpairmentCompleteTimerValue : 1;
				task.DateToCompleteImpairment = task.ImpairmentCompleteTimerUnit == PmEscalationUnit.Hour
					? DateTime.Now.AddHours(value) : DateTime.Now.AddDays(value);
			}
			else
			{
				task.ImpairmentStatus = ImpairmentStatus.Completed;
				task.DateToCompleteImpairment = DateTime.Now;
			}
			task.DateUpdated = DateTime.Now;
			s.Touch("pmtask", task.ID);
			WorkOrderItemRoutes.AddHistory(s, task.WorkOrderID, start ? WoHistoryEvent.ImpairStarted : WoHistoryEvent.ImpairStopped, task.EmployeeID, task.EmployeeID, null);

			return new ImpairmentStatusResult
			{
				Success = true,
				ID = task.ID,
				Errors = new Dictionary<string, string>(),
				Status = new ImpairmentStatusArgs { Status = task.ImpairmentStatus, DateToCompleteImpairment = task.DateToCompleteImpairment }
			};
		}
	}
}
