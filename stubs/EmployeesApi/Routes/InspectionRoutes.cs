// Stands in for the remote Employees API server: inspections (v2): history actions, task results, schedules, attachments.
using System;
using System.Collections.Generic;
using System.Linq;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Queries;
using Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;
using HistoryEvent = Mellatra.Model.Inspections.HistoryEvent;
using InspectionStatus = Mellatra.Model.Inspections.InspectionStatus;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	public static class InspectionRoutes
	{
		public static void Map(Router r, Store s)
		{
			// #73 history event: assign, time taken, complete, send to supervisor, cancel...
			r.Post(ApiRoot.V2, "inspections/{id:int}/history/save", c =>
			{
				var args = c.Read<InspectionHistoryArgs>();
				InspectionSM inspection = s.InspectionOf(c.Id());
				if (args == null || inspection == null)
					return Answers.Failed2("InspectionId", "The inspection was not found.");
				if (inspection.Status == InspectionStatus.Cancelled || inspection.Status == InspectionStatus.Completed)
					return Answers.Failed2("Status", "The inspection is closed.");

				var h = new InspectionHistoryVM
				{
					HistoryId = s.NextId("inspectionhistory"),
					InspectionId = inspection.ID,
					Notes = args.Notes,
					DurationInMinutes = args.DurationInMinutes,
					Event = args.Event,
					HistoryDate = args.HistoryDate ?? DateTimeOffset.Now,
					HistoryEmployeeId = args.HistoryEmployeeId > 0 ? args.HistoryEmployeeId : c.UserID,
					EmployeeUpdatedId = c.UserID,
					EmployeeUpdatedName = c.User.FullName,
					WorkStartedDate = args.WorkStartedDate
				};
				h.HistoryEmployeeName = s.EmployeeOf(h.HistoryEmployeeId ?? 0)?.FullName;
				inspection.Histories.Add(h);

				switch (args.Event)
				{
					case HistoryEvent.Open:
						// the app's Assign action: the inspection goes to the chosen employee, its due date kept
						if (args.HistoryEmployeeId > 0)
							inspection.EmployeeAssignedId = args.HistoryEmployeeId;
						break;
					case HistoryEvent.Assigned:
						inspection.EmployeeAssignedId = h.HistoryEmployeeId;
						inspection.Status = InspectionStatus.Scheduled;
						if (args.DispatchImmediatly)
							s.Record("inspectiondispatch", h.HistoryEmployeeId ?? 0, inspection.ID, args.Notes);
						break;
					case HistoryEvent.InProgress:
						inspection.Status = InspectionStatus.InProgress;
						break;
					case HistoryEvent.Cancelled:
						inspection.Status = InspectionStatus.Cancelled;
						break;
					case HistoryEvent.Completed:
						inspection.Status = InspectionStatus.ReadyForQA;
						inspection.DateCompleted = h.HistoryDate;
						inspection.EmployeeCompletedId = h.HistoryEmployeeId;
						break;
					case HistoryEvent.SentToSupervisor:
						inspection.Status = InspectionStatus.Incomplete;
						s.Record("senttosupervisor", c.UserID, inspection.ID, args.Notes);
						break;
				}
				inspection.DateUpdated = DateTimeOffset.Now;
				s.Touch("inspection", inspection.ID);
				return Answers.Saved2(h.HistoryId);
			});

			// #74 a task result.
			r.Post(ApiRoot.V2, "inspections/{id:int}/tasks/save", c =>
			{
				var args = c.Read<InspectionTaskResultEntryArgs>();
				InspectionTaskSM task = args == null ? null : s.InspectionTaskOf(args.InspectionTaskId);
				if (task == null || task.InspectionId != c.Id())
					return Answers.Failed2("InspectionTaskId", "The task was not found.");
				if (args.Notes != null && args.Notes.Length > 1000)
					return Answers.Failed2("Notes", "Notes are limited to 1000 characters.");
				if (args.ScaleId.HasValue && ScaleOf(s, task, args.ScaleId.Value) == null)
					return Answers.Failed2("ScaleId", "The scale value is not part of the template.");

				task.ScaleId = args.ScaleId;
				task.RequiresCorrection = args.RequiresCorrection;
				task.Notes = args.Notes;
				task.DateUpdated = DateTimeOffset.Now;
				s.Touch("inspectiontask", task.ID);
				return Answers.Saved2(task.ID);
			});

			// #75 on-demand inspection: one task per template task and area.
			r.Post(ApiRoot.V2, "inspections/schedules/create", c =>
			{
				var args = c.Read<ScheduleCreateArgs>();
				TemplateSM template = args == null ? null : s.TemplateOf(args.TemplateId);
				if (template == null || template.DateInactive != null)
					return Answers.Failed2("TemplateId", "The template was not found.");
				if (s.PropertyOf(args.PropertyId) == null || !c.User.PropertyIDs.Contains(args.PropertyId))
					return Answers.Failed2("PropertyId", "The property was not found.");

				List<int> areas = (args.AreaIds ?? new List<int>()).Where(x => s.AreaOf(x) != null).ToList();
				if (areas.Count == 0)
					areas = s.Areas.Where(x => x.PropertyID == args.PropertyId && (args.BuildingId == null || x.BuildingID == args.BuildingId) && x.IsCommon)
						.Select(x => x.ID).Take(1).ToList();

				DateTimeOffset issue = args.IssueDate ?? DateTimeOffset.Now;
				var inspection = new InspectionSM
				{
					ID = s.NextId("inspection"),
					TemplateId = template.ID,
					DateCreated = DateTimeOffset.Now,
					ExpectedCompletionDate = issue.AddDays(Math.Max(1, args.DaysToComplete)),
					Status = args.EmployeeAssignedId > 0 ? InspectionStatus.Scheduled : InspectionStatus.Open,
					EstimatedCompletionTimeInMinutes = args.EstimatedCompletionTimeInMinutes,
					LocationDetails = args.LocationDetails,
					GeneralInspectionNote = args.GeneralInspectionNote,
					PropertyId = args.PropertyId,
					BuildingId = args.BuildingId,
					IanaTimeZoneId = TimeZoneInfo.Local.Id,
					EmployeeAssignedId = args.EmployeeAssignedId > 0 ? args.EmployeeAssignedId : null,
					DateUpdated = DateTimeOffset.Now,
					Histories = new List<InspectionHistoryVM>()
				};
				inspection.Histories.Add(NewHistory(s, inspection.ID, HistoryEvent.Open, c.User, c.User));
				if (inspection.EmployeeAssignedId.HasValue)
					inspection.Histories.Add(NewHistory(s, inspection.ID, HistoryEvent.Assigned, s.EmployeeOf(inspection.EmployeeAssignedId.Value), c.User));
				s.Inspections.Add(inspection);
				s.Touch("inspection", inspection.ID);

				foreach (int area in areas)
				{
					foreach (TemplateSectionTaskVM t in template.Sections.Where(x => x.DateInactive == null).SelectMany(x => x.Tasks).Where(x => x.DateInactive == null))
					{
						var task = new InspectionTaskSM
						{
							ID = s.NextId("inspectiontask"),
							TemplateTaskId = t.TemplateTaskId,
							InspectionId = inspection.ID,
							AreaId = area,
							Attachments = new List<TaskAttachmentMetadataVM>(),
							DateUpdated = DateTimeOffset.Now
						};
						s.InspectionTasks.Add(task);
						s.Touch("inspectiontask", task.ID);
					}
				}
				return Answers.Saved2(inspection.ID);
			});

			// #76 templates that can be scheduled (all templates are the company's).
			r.Get(ApiRoot.V2, "inspections/templates", c =>
			{
				bool activeOnly = c.Query.Get("IsActive") == null || c.Query.Bool("IsActive");
				return s.InspectionTemplates.Where(x => !activeOnly || x.DateInactive == null)
					.OrderBy(x => x.Name)
					.Select(x => new InspectionTemplatesListVM
					{
						TemplateId = x.ID,
						TemplateName = x.Name,
						ScaleType = x.ScaleDefinitions.Count,
						LastUpdateDate = x.DateUpdated,
						IsActive = x.DateInactive == null,
						IsCorporate = true
					}).ToList();
			});

			// #77 tasks that need a correction, as a pageable list.
			r.Get(ApiRoot.V2, "inspections/requirescorrection", c =>
			{
				QueryArgs q = c.Query;
				HashSet<int> props = s.PropertyIDsOf(c.User);
				IEnumerable<RequiresCorrectionListVM> rows = s.InspectionTasks.Where(x => x.RequiresCorrection)
					.Select(x => Correction(s, x))
					.Where(x => props.Contains(x.PropertyId))
					.Where(x => q.Int("propertyid") <= 0 || x.PropertyId == q.Int("propertyid"))
					.Where(x => q.Int("buildingid") <= 0 || x.BuildingId == q.Int("buildingid"))
					.Where(x => q.Int("templateid") <= 0 || x.TemplateId == q.Int("templateid"))
					.Where(x => q.Int("employeeassignedid") <= 0 || x.EmployeeAssignedId == q.Int("employeeassignedid"))
					.Where(x => q.Int("requesttypeid") <= 0 || x.RequestTypeId == q.Int("requesttypeid"));

				string showOnly = q.Text("showonly");
				if (showOnly != null)
				{
					bool inProgress = showOnly.Equals("InProgress", StringComparison.OrdinalIgnoreCase) || showOnly == "200";
					rows = rows.Where(x => inProgress ? x.WorkOrderId != null && Store.IsOpen(x.LastEvent ?? WorkOrderStatus.Open) : x.WorkOrderId == null);
				}

				int size = Math.Max(1, q.Int("maxresults", "maxresult") > 0 ? q.Int("maxresults", "maxresult") : 25);
				int page = Math.Max(1, q.Int("page"));
				List<RequiresCorrectionListVM> all = q.Sort(rows.OrderByDescending(x => x.DateCompleted)).ToList();
				return new
				{
					TotalItemCount = all.Count,
					PageCount = Math.Max(1, (int)Math.Ceiling(all.Count / (double)size)),
					PageSize = size,
					PageNumber = page,
					Items = all.Skip((page - 1) * size).Take(size).ToList()
				};
			});

			// #78, #79, #81
			r.Get(ApiRoot.V2, "inspections/requirescorrection/{id:int}", c =>
			{
				InspectionTaskSM task = s.InspectionTaskOf(c.Id());
				return task == null ? null : CorrectionDetail(s, task);
			});
			r.Get(ApiRoot.V2, "inspections/tasks/{id:int}", c =>
			{
				InspectionTaskSM task = s.InspectionTaskOf(c.Id());
				return task == null ? null : TaskView(s, task);
			});
			r.Get(ApiRoot.V2, "inspections/tasks/{id:int}/attachments", c => s.InspectionTaskOf(c.Id())?.Attachments.ToList());

			// #80 the same task (template task and area) in the latest earlier inspection of the template that was rated.
			r.Get(ApiRoot.V2, "inspections/previousTaskResult/{id:int}", c =>
			{
				InspectionTaskSM task = s.InspectionTaskOf(c.Id());
				InspectionSM inspection = task == null ? null : s.InspectionOf(task.InspectionId);
				if (inspection == null)
					return null;
				InspectionTaskSM previous = s.InspectionTasks
					.Where(x => x.ID != task.ID && x.TemplateTaskId == task.TemplateTaskId && x.AreaId == task.AreaId && x.ScaleId.HasValue)
					.Select(x => new { Task = x, Inspection = s.InspectionOf(x.InspectionId) })
					.Where(x => x.Inspection != null && x.Inspection.DateCreated < inspection.DateCreated)
					.OrderByDescending(x => x.Inspection.DateCreated)
					.Select(x => x.Task)
					.FirstOrDefault();
				return previous == null ? null : TaskView(s, previous);
			});

			// #82-84 task attachments (the upload's single part has disposition type "file").
			r.Post(ApiRoot.V2, "inspections/tasks/{id:int}/attachments/upload", c =>
			{
				InspectionTaskSM task = s.InspectionTaskOf(c.Id());
				FilePart file = c.Parts.FirstOrDefault(x => x.IsFile) ?? c.Parts.FirstOrDefault();
				if (task == null || file == null || file.Content.Length == 0)
					return Answers.Failed2("File", "The task or the file is missing.");

				int id = s.NextId("taskattachment");
				string name = file.FileName ?? ("attachment" + id + ".bin");
				task.Attachments.Add(new TaskAttachmentMetadataVM { AttachmentId = id, InspectionTaskId = task.ID, FileName = name });
				s.Files["taskattachment:" + id] = new StoredFile { FileName = name, Content = file.Content, ContentType = Answers.ContentTypeOf(name) };
				task.DateUpdated = DateTimeOffset.Now;
				s.Touch("inspectiontask", task.ID);
				return Answers.Saved2(id);
			});
			r.Post(ApiRoot.V2, "inspections/tasks/attachments/delete/{id:int}", c =>
			{
				int id = c.Id();
				InspectionTaskSM task = s.InspectionTasks.FirstOrDefault(x => x.Attachments.Any(a => a.AttachmentId == id));
				if (task == null)
					return Answers.Failed2("AttachmentId", "The attachment was not found.");
				task.Attachments.Remove(task.Attachments.First(a => a.AttachmentId == id));
				s.Files.Remove("taskattachment:" + id);
				task.DateUpdated = DateTimeOffset.Now;
				s.Touch("inspectiontask", task.ID);
				return Answers.Saved2(id);
			});
			r.Get(ApiRoot.V2, "inspections/tasks/attachments/download/{id:int}", c =>
				s.Files.TryGetValue("taskattachment:" + c.Id(), out StoredFile f) ? Answers.File(c.Http, f) : null);
		}

		private static InspectionHistoryVM NewHistory(Store s, int inspectionId, HistoryEvent e, EmployeeRecord who, EmployeeRecord by)
		{
			return new InspectionHistoryVM
			{
				HistoryId = s.NextId("inspectionhistory"),
				InspectionId = inspectionId,
				Event = e,
				HistoryDate = DateTimeOffset.Now,
				HistoryEmployeeId = who?.ID,
				HistoryEmployeeName = who?.FullName,
				EmployeeUpdatedId = by?.ID,
				EmployeeUpdatedName = by?.FullName
			};
		}

		private static TemplateSectionTaskVM TemplateTaskOf(Store s, InspectionTaskSM task, out TemplateSM template, out TemplateSectionVM section)
		{
			InspectionSM inspection = s.InspectionOf(task.InspectionId);
			template = inspection == null ? null : s.TemplateOf(inspection.TemplateId);
			section = template?.Sections.FirstOrDefault(x => x.Tasks.Any(t => t.TemplateTaskId == task.TemplateTaskId));
			return section?.Tasks.First(t => t.TemplateTaskId == task.TemplateTaskId);
		}

		private static ScaleDefinitionVM ScaleOf(Store s, InspectionTaskSM task, int scaleId)
		{
			TemplateTaskOf(s, task, out TemplateSM template, out _);
			return template?.ScaleDefinitions.FirstOrDefault(x => x.ScaleId == scaleId);
		}

		private static string AreaName(Area a)
		{
			return a == null ? null : string.Join(" ", new[] { a.Floor, a.Suite }.Where(x => !string.IsNullOrWhiteSpace(x)));
		}

		private static InspectionTaskVM TaskView(Store s, InspectionTaskSM task)
		{
			TemplateSectionTaskVM t = TemplateTaskOf(s, task, out TemplateSM template, out TemplateSectionVM section);
			ScaleDefinitionVM scale = task.ScaleId.HasValue ? ScaleOf(s, task, task.ScaleId.Value) : null;
			return new InspectionTaskVM
			{
				InspectionTaskId = task.ID,
				TemplateTaskId = task.TemplateTaskId,
				TemplateSectionId = section?.TemplateSectionId ?? 0,
				ScheduleAreaId = task.AreaId ?? 0,
				Description = t?.Description,
				Notes = task.Notes,
				TaskSequence = t?.Sequence ?? 0,
				ScaleId = task.ScaleId,
				ScaleText = scale?.Text,
				ScaleValue = scale?.Value,
				RequiresCorrection = task.RequiresCorrection,
				WorkOrderId = task.WorkOrderId,
				Attachments = task.Attachments.ToList()
			};
		}

		private static RequiresCorrectionListVM Correction(Store s, InspectionTaskSM task)
		{
			InspectionSM inspection = s.InspectionOf(task.InspectionId);
			TemplateSectionTaskVM t = TemplateTaskOf(s, task, out TemplateSM template, out _);
			Area area = s.AreaOf(task.AreaId ?? 0);
			WorkOrderTr wo = task.WorkOrderId.HasValue ? s.TrOf(task.WorkOrderId.Value) : null;
			if (wo != null)
				s.Enrich(wo);
			return new RequiresCorrectionListVM
			{
				HasAttachments = task.Attachments.Count > 0,
				InspectionTaskId = task.ID,
				InspectionTaskDescription = t?.Description,
				TemplateId = template?.ID ?? 0,
				TemplateName = template?.Name,
				PropertyId = inspection?.PropertyId ?? 0,
				PropertyName = s.PropertyOf(inspection?.PropertyId ?? 0)?.Name,
				IanaTimeZoneId = inspection?.IanaTimeZoneId,
				BuildingId = area?.BuildingID ?? inspection?.BuildingId ?? 0,
				BuildingName = area?.BuildingName,
				AreaId = area?.ID ?? 0,
				AreaName = AreaName(area),
				DateCompleted = inspection?.DateCompleted,
				WorkOrderId = task.WorkOrderId,
				EmployeeAssignedId = wo?.EmployeeAssignedID,
				EmployeeAssignedName = wo == null ? null : (wo.EmployeeAssignedFirstName + " " + wo.EmployeeAssignedLastName).Trim(),
				LastEvent = wo?.Status,
				RequestTypeId = wo?.RequestTypeID,
				RequestTypeName = wo?.RequestTypeDescription,
				Priority = wo == null ? (short?)null : (short)wo.Priority
			};
		}

		private static RequiresCorrectionTaskVM CorrectionDetail(Store s, InspectionTaskSM task)
		{
			InspectionSM inspection = s.InspectionOf(task.InspectionId);
			TemplateSectionTaskVM t = TemplateTaskOf(s, task, out TemplateSM template, out TemplateSectionVM section);
			ScaleDefinitionVM scale = task.ScaleId.HasValue ? ScaleOf(s, task, task.ScaleId.Value) : null;
			Area area = s.AreaOf(task.AreaId ?? 0);
			EmployeeRecord by = s.EmployeeOf(inspection?.EmployeeCompletedId ?? inspection?.EmployeeAssignedId ?? 0);
			return new RequiresCorrectionTaskVM
			{
				InspectionTaskId = task.ID,
				Description = t?.Description,
				EmployeeRequestedId = by?.ID ?? 0,
				EmployeeRequestedName = by?.FullName,
				TemplateId = template?.ID ?? 0,
				TemplateName = template?.Name,
				LocationDetails = inspection?.LocationDetails,
				Notes = task.Notes,
				ScaleId = task.ScaleId ?? 0,
				ScaleValue = scale?.Value,
				ScaleText = scale?.Text,
				MaxScaleValue = template?.ScaleDefinitions.Max(x => x.Value) ?? 0,
				RequiresCorrection = task.RequiresCorrection,
				TemplateSectionTitle = section?.Title,
				Attachments = task.Attachments.ToList(),
				AreaId = area?.ID ?? 0,
				AreaName = AreaName(area),
				WorkOrderId = task.WorkOrderId
			};
		}
	}
}
