// Stands in for the remote Employees API server: who sees what, and the derived fields sent with each record.
using System;
using System.Collections.Generic;
using System.Linq;
using Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels;
using Mellatra.Employees.Api.Models;
using InspectionStatus = Mellatra.Model.Inspections.InspectionStatus;

namespace Mellatra.Stubs.EmployeesApi.Data
{
	public partial class Store
	{
		/// <summary>"Not dispatched" as the app shows it.</summary>
		public static readonly DateTime NotDispatched = new DateTime(1900, 1, 1);

		/// <summary>The user and the pools whose work the user also sees.</summary>
		public HashSet<int> Circle(EmployeeRecord user)
		{
			var ids = new HashSet<int> { user.ID };
			foreach (int pool in user.Account?.Login?.Pools ?? new int[0])
				ids.Add(pool);
			return ids;
		}

		public HashSet<int> PropertyIDsOf(EmployeeRecord user)
		{
			return new HashSet<int>(user.PropertyIDs);
		}

		/// <summary>Open TR statuses sit below Completed; Cancelled (12) is below too but is final.</summary>
		public static bool IsOpen(WorkOrderStatus status)
		{
			return status != WorkOrderStatus.None && status != WorkOrderStatus.Cancelled && status < WorkOrderStatus.Completed;
		}

		public static bool IsOpen(InspectionStatus status)
		{
			return status < InspectionStatus.Cancelled;
		}

		public IEnumerable<WorkOrderTr> MyTrs(EmployeeRecord user)
		{
			HashSet<int> circle = Circle(user);
			return WorkOrdersTr.Where(x => IsOpen(x.Status) && circle.Contains(x.EmployeeAssignedID));
		}

		public IEnumerable<WorkOrderPm> MyPms(EmployeeRecord user)
		{
			HashSet<int> circle = Circle(user);
			return WorkOrdersPm.Where(x => x.DateCompleted == null && circle.Contains(x.EmployeeAssignedID));
		}

		public IEnumerable<InspectionSM> MyInspections(EmployeeRecord user)
		{
			HashSet<int> circle = Circle(user);
			return Inspections.Where(x => IsOpen(x.Status) && x.EmployeeAssignedId.HasValue && circle.Contains(x.EmployeeAssignedId.Value));
		}

		public int PropertyOfArea(int areaID)
		{
			return AreaOf(areaID)?.PropertyID ?? 0;
		}

		/// <summary>Fills the names, flags and counts a TR work order carries from the records it points at.</summary>
		public WorkOrderTr Enrich(WorkOrderTr wo)
		{
			Area area = AreaOf(wo.AreaID);
			if (area != null)
			{
				wo.PropertyID = area.PropertyID;
				wo.BuildingID = area.BuildingID;
				wo.BuildingName = area.BuildingName;
				wo.Floor = area.Floor;
				wo.Suite = area.Suite;
				wo.AreaIsCommon = area.IsCommon;
			}

			Property property = PropertyOf(wo.PropertyID);
			wo.PropertyName = property?.Name;
			wo.PropertyShowServicesOnMobile = property?.ShowServicesOnMobile ?? false;

			TenantRecord tenant = TenantOf(wo.TenantID);
			wo.TenantName = tenant?.Tenant.Name;
			wo.TenantPhoneNumber = tenant?.Tenant.Phone;
			wo.TenantIsTaxExempt = tenant?.IsTaxExempt ?? false;

			Contact contact = ContactOf(wo.ContactID);
			wo.ContactName = contact?.Name;
			wo.ContactPhoneNumber = contact?.Phone;

			RequestTypeRecord rt = RequestTypes.FirstOrDefault(x => x.RequestType.ID == wo.RequestTypeID);
			wo.RequestTypeDescription = rt?.RequestType.Description;
			wo.RequestTypeIsBillable = rt?.IsBillable ?? false;

			EmployeeRecord assignee = EmployeeOf(wo.EmployeeAssignedID);
			wo.EmployeeAssignedFirstName = assignee?.Employee.FirstName;
			wo.EmployeeAssignedLastName = assignee?.Employee.LastName;
			wo.IsAssignedToPool = assignee?.Employee.IsPool ?? false;

			wo.AttachmentCount = FileAttachments.Count(x => x.WorkOrderID == wo.ID);
			wo.MessageCount = Messages.Count(x => x.WorkOrderID == wo.ID || (wo.RequestID > 0 && x.RequestID == wo.RequestID));
			wo.HistoryCount = Histories.Count(x => x.WorkOrderID == wo.ID);
			wo.ServiceCount = WorkOrderServices.Count(x => x.WorkOrderID == wo.ID);
			wo.SortID = wo.SortID ?? wo.DisplayID;
			wo.CustomFields = wo.CustomFields ?? new CustomFields[0];
			return wo;
		}

		public WorkOrderPm Enrich(WorkOrderPm wo)
		{
			Area area = AreaOf(wo.AreaID);
			if (area != null)
			{
				wo.PropertyID = area.PropertyID;
				wo.BuildingID = area.BuildingID;
				wo.BuildingName = area.BuildingName;
				wo.Floor = area.Floor;
				wo.Suite = area.Suite;
			}
			wo.PropertyName = PropertyOf(wo.PropertyID)?.Name;

			Equipment eq = EquipmentOf(wo.EquipmentID);
			if (eq != null)
			{
				wo.EquipmentName = eq.Description;
				wo.EquipmentSystem = eq.ClassDescription;
				wo.EquipmentAssetCode = eq.AssetBarCode;
				wo.EquipmentDetail = eq.Detail;
				wo.EquipmentMake = eq.Make;
				wo.EquipmentModel = eq.Model;
				wo.EquipmentSerial = eq.SerialNumber;
				wo.AssetCode = eq.AssetCode;
				wo.DateInstall = eq.DateInstall;
				wo.DateWarrantyExpires = eq.DateWarrantyExpires;
				wo.InstallCost = eq.InstallCost;
				wo.ReplacementCost = eq.ReplacementCost;
				wo.EquipmentCondition = eq.EquipmentCondition;
				wo.IsConditionValid = eq.IsConditionValid;
				wo.EstimatedUsefulLife = eq.EstimatedUsefulLife;
				wo.LastAssessmentComment = eq.LastAssessmentComment;
				wo.LastAssessmentDate = eq.LastAssessmentDate;
				wo.References = eq.References ?? new EquipmentReference[0];
			}

			EmployeeRecord assignee = EmployeeOf(wo.EmployeeAssignedID);
			wo.EmployeeAssignedFirstName = assignee?.Employee.FirstName;
			wo.EmployeeAssignedLastName = assignee?.Employee.LastName;
			wo.IsAssignedToPool = assignee?.Employee.IsPool ?? false;

			List<PmTask> tasks = PmTasks.Where(x => x.WorkOrderID == wo.ID).OrderBy(x => x.ID).ToList();
			wo.TaskCount = tasks.Count;
			wo.FirstTaskId = tasks.Select(x => x.ID).FirstOrDefault();
			wo.ScheduledItemCount = PmScheduledItems.Count(x => x.WorkOrderID == wo.ID);
			wo.GaugeReadingCount = GaugeReadings.Count(x => x.WorkOrderID == wo.ID);
			wo.HistoryCount = Histories.Count(x => x.WorkOrderID == wo.ID);
			wo.AttachmentCount = FileAttachments.Count(x => x.WorkOrderID == wo.ID);
			wo.EquipmentAttachmentCount = EquipmentAttachments.Count(x => x.EquipmentID == wo.EquipmentID);
			wo.IsImpairment = tasks.Any(x => x.IsImpairment);
			wo.SortID = wo.SortID ?? wo.DisplayID;
			return wo;
		}

		public WoHistory Enrich(WoHistory h)
		{
			EmployeeRecord e = EmployeeOf(h.EmployeeID);
			EmployeeRecord u = EmployeeOf(h.EmployeeUpdatedID);
			h.EmployeeFirstName = e?.Employee.FirstName;
			h.EmployeeLastName = e?.Employee.LastName;
			h.EmployeeUpdatedFirstName = u?.Employee.FirstName;
			h.EmployeeUpdatedLastName = u?.Employee.LastName;
			h.TaskDescription = h.WoTaskId.HasValue ? PmTasks.FirstOrDefault(x => x.ID == h.WoTaskId.Value)?.Description : null;
			return h;
		}

		public Message Enrich(Message m)
		{
			EmployeeRecord e = EmployeeOf(m.EmployeeFromID);
			if (e != null)
			{
				m.EmployeeFromFirstName = e.Employee.FirstName;
				m.EmployeeFromLastName = e.Employee.LastName;
			}
			Contact c = ContactOf(m.ContactID);
			if (c != null)
				m.ContactName = c.Name;
			return m;
		}

		public PmTask Enrich(PmTask t)
		{
			t.TaskLines = t.TaskLines ?? new PmTaskLine[0];
			foreach (PmTaskLine line in t.TaskLines)
			{
				// an unanswered line goes out as "not checked" / an empty reading, as the app stores it
				if (line.Type != "T" && line.CheckingValue == null)
					line.CheckingValue = 0;
				if (line.ReadingValue == null)
					line.ReadingValue = string.Empty;
			}
			t.EmployeeName = EmployeeOf(t.EmployeeID)?.FullName;
			t.CompleteableLineCount = t.TaskLines.Count(x => x.Type != "T");
			t.IncompleteLineCount = t.TaskLines.Count(x => x.IsMissingValue());
			return t;
		}

		/// <summary>Full equipment record with names, references, attachments and work history.</summary>
		public Equipment Enrich(Equipment eq)
		{
			Area area = AreaOf(eq.AreaID);
			if (area != null)
			{
				eq.PropertyID = area.PropertyID;
				eq.BuildingId = area.BuildingID;
				eq.BuildingName = area.BuildingName;
				eq.Floor = area.Floor;
				eq.Suite = area.Suite;
			}
			eq.PropertyName = PropertyOf(eq.PropertyID)?.Name;
			eq.CompanyId = Company.ID;
			eq.References = eq.References ?? new EquipmentReference[0];
			eq.Attachments = EquipmentAttachments.Where(x => x.EquipmentID == eq.ID).ToArray();
			eq.EquipmentHistory = EquipmentWorkOrders(eq.ID, history: true).ToArray();
			return eq;
		}

		/// <summary>Equipment as listed in pickers (no nested lists).</summary>
		public Equipment Brief(Equipment eq)
		{
			Equipment copy = Infrastructure.Json.Copy(Enrich(eq));
			copy.Attachments = null;
			copy.EquipmentHistory = null;
			return copy;
		}

		/// <summary>The work orders of a piece of equipment: open ones (real and virtual) or the completed history.</summary>
		public IEnumerable<EquipmentWorkOrder> EquipmentWorkOrders(int equipmentID, bool history)
		{
			foreach (WorkOrderPm wo in WorkOrdersPm.Where(x => x.EquipmentID == equipmentID && (x.DateCompleted != null) == history)
				.OrderByDescending(x => x.DateScheduled))
			{
				EmployeeRecord e = EmployeeOf(wo.EmployeeAssignedID);
				yield return new EquipmentWorkOrder
				{
					Id = wo.ID,
					DisplayId = wo.DisplayID,
					WorkOrderType = FrequencyOf(wo.Reason) == Frequency.None ? WorkOrderType.OnDemand : WorkOrderType.Real,
					WorkOrderTitle = wo.Title,
					WorkOrderStatus = wo.DateCompleted != null ? WoHistoryEvent.Completed : wo.EmployeeAssignedID > 0 ? WoHistoryEvent.Assigned : WoHistoryEvent.Open,
					Priority = wo.Priority,
					ScheduleDate = wo.DateScheduled,
					DispatchDate = wo.DateDispatched == default(DateTime) ? NotDispatched : wo.DateDispatched,
					AssignedToEmployeeId = wo.EmployeeAssignedID,
					AssignedToFirstName = e?.Employee.FirstName,
					AssignedToLastName = e?.Employee.LastName,
					Frequency = FrequencyOf(wo.Reason),
					Period = FrequencyOf(wo.Reason) == Frequency.Monthly ? MonthsOf(wo.Reason) : 1,
					Tasks = PmTasks.Where(x => x.WorkOrderID == wo.ID)
						.Select(x => new WorkOrderTask { Description = x.Description, MinutesEstimated = PmTaskMinutes.TryGetValue(x.ID, out int minutes) ? minutes : x.TimeTaken }).ToList()
				};
			}

			if (history)
				yield break;

			foreach (EquipmentSchedule s in EquipmentSchedules.Where(x => x.EquipmentID == equipmentID))
			{
				EmployeeRecord e = EmployeeOf(s.EmployeeAssignedID);
				yield return new EquipmentWorkOrder
				{
					Id = s.ID,
					DisplayId = "V" + s.ID,
					WorkOrderType = WorkOrderType.Virtual,
					WorkOrderTitle = s.Title,
					WorkOrderStatus = WoHistoryEvent.Open,
					Priority = s.Priority,
					ScheduleDate = s.DateNext,
					DispatchDate = NotDispatched,
					AssignedToEmployeeId = s.EmployeeAssignedID,
					AssignedToFirstName = e?.Employee.FirstName,
					AssignedToLastName = e?.Employee.LastName,
					Frequency = FrequencyOf(s.Frequency),
					Period = FrequencyOf(s.Frequency) == Frequency.Monthly && s.Period == 0 ? MonthsOf(s.Frequency) : s.Period,
					Tasks = s.Tasks
				};
			}
		}

		/// <summary>A schedule's frequency word as the app counts it: days, weeks, or months (Monthly with the period in months).</summary>
		public static Frequency FrequencyOf(string word)
		{
			string w = (word ?? string.Empty).Trim().ToLowerInvariant();
			if (w.StartsWith("dai")) return Frequency.Daily;
			if (w.StartsWith("week")) return Frequency.Weekly;
			return MonthsOf(word) > 0 ? Frequency.Monthly : Frequency.None;
		}

		public static int MonthsOf(string word)
		{
			string w = (word ?? string.Empty).Trim().ToLowerInvariant();
			if (w.StartsWith("month")) return 1;
			if (w.StartsWith("quarter")) return 3;
			if (w.StartsWith("semi")) return 6;
			if (w.StartsWith("annual") || w.StartsWith("year")) return 12;
			return 0;
		}

		/// <summary>The successful login result for an account: its seeded flags plus who it is.</summary>
		public MobileLoginResult LoginResult(EmployeeRecord user)
		{
			MobileLoginResult result = Infrastructure.Json.Copy(user.Account.Login) ?? new MobileLoginResult();
			result.Code = LoginResultCode.Success;

			result.EmployeeID = user.ID;
			result.UserName = user.Account.UserName;
			result.Domain = user.Account.Domain;
			result.RealName = user.FullName;
			result.Role = user.Employee.Role;
			result.CompanyID = Company.ID;
			result.CompanyShortName = Company.ShortName;
			result.PrimaryEmailAddress = user.Account.Email;
			result.Pools = result.Pools ?? new int[0];
			result.BillingRules = result.BillingRules ?? new BillingRule[0];
			return result;
		}
	}
}
