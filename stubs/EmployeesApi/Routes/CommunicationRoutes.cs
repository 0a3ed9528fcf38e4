// Stands in for the remote Employees API server: emergency / mass communications (sending is forwarded, so only recorded).
using System;
using System.Collections.Generic;
using System.Linq;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	public static class CommunicationRoutes
	{
		private const string QUEUED = "Queued";
		private const string FAILED = "Failed";

		public static void Map(Router r, Store s)
		{
			// #96, #97
			r.Get(ApiRoot.V1, "communications", c =>
			{
				HashSet<int> mine = s.PropertyIDsOf(c.User);
				string subject = c.Query.Text("subject");
				IEnumerable<Communication> list = s.Communications.Select(x => x.Communication)
					.Where(x => x.PropertyID <= 0 || mine.Contains(x.PropertyID))
					.Where(x => c.Query.PropertyID <= 0 || x.PropertyID == c.Query.PropertyID)
					.Where(x => QueryArgs.Like(x.Subject, subject));
				if (!c.Query.OrderBy.Any())
					list = list.OrderByDescending(x => x.DateSent);
				List<Communication> page = c.Query.Page(list, out int total);
				return new QueryResult<Communication> { Total = total, Results = page.ToArray() };
			});
			r.Get(ApiRoot.V1, "communications/retrieve/{id:int}", c => Find(s, c.Id())?.Communication);

			// #98 send: recipients are chosen from the criteria and the calls queued (the real server dials/mails them).
			r.Post(ApiRoot.V1, "communications", c =>
			{
				var comm = c.Read<Communication>();
				if (comm == null || string.IsNullOrWhiteSpace(comm.Subject))
					return Answers.Failed("Subject", "A subject is required.");
				if (string.IsNullOrWhiteSpace(comm.Message) || comm.Message.Length > 1000)
					return Answers.Failed("Message", "A message of up to 1000 characters is required.");
				if (!comm.IsSms && !comm.IsEmail && !comm.IsVoice)
					return Answers.Failed("Devices", "Choose SMS, e-mail or voice.");
				if (comm.PropertyID > 0 && !c.User.PropertyIDs.Contains(comm.PropertyID))
					return Answers.Failed("PropertyID", "The property is not one of yours.");

				comm.ID = s.NextId("communication");
				comm.Status = CommunicationStatus.Pending;
				comm.DateSent = DateTime.Now;
				comm.EmployeeSentID = c.UserID;
				comm.EmployeeSentFirstName = c.User.Employee.FirstName;
				comm.EmployeeSentLastName = c.User.Employee.LastName;
				comm.PropertyName = s.PropertyOf(comm.PropertyID)?.Name;
				comm.Type = comm.Type ?? s.CommunicationTypes.FirstOrDefault(x => x.ID == comm.TypeID)?.Name;
				comm.RolesToDispatch = comm.RolesToDispatch ?? new EmployeeRole[0];

				var record = new CommunicationRecord { Communication = comm };
				if (comm.IsTest)
				{
					record.Employees.Add(EmployeeRecipient(s, comm, c.User));
				}
				else
				{
					if (comm.SendToContacts)
						record.Contacts.AddRange(Contacts(s, comm).Select(x => ContactRecipient(s, comm, x)));
					record.Employees.AddRange(Employees(s, comm).Select(x => EmployeeRecipient(s, comm, x)));
				}
				s.Communications.Add(record);
				s.Record("communication", c.UserID, comm.ID, comm.Subject);
				return Answers.Saved(comm.ID);
			});

			// #99-101
			r.Get(ApiRoot.V1, "communications/communicationTypes", c => s.CommunicationTypes.OrderBy(x => x.Name).ToList());
			r.Get(ApiRoot.V1, "communications/templatelist", c =>
			{
				int typeId = c.Query.Int("typeid");
				int propertyId = c.Query.PropertyID;
				return s.CommunicationTemplates
					.Where(x => typeId <= 0 || x.TypeID == typeId)
					.Where(x => propertyId <= 0 || x.PropertyIDs.Count == 0 || x.PropertyIDs.Contains(propertyId))
					.Select(x => x.Template).OrderBy(x => x.Name).ToList();
			});
			// A template's sender fields come as text, empty when unset (the app trims them).
			r.Get(ApiRoot.V1, "communications/template/{id:int}", c =>
			{
				CommunicationTemplate t = s.CommunicationTemplates.FirstOrDefault(x => x.Template.ID == c.Id())?.Template;
				if (t != null)
				{
					t.SenderName = t.SenderName ?? string.Empty;
					t.SenderEmail = t.SenderEmail ?? string.Empty;
					t.SenderPhone = t.SenderPhone ?? string.Empty;
				}
				return t;
			});

			// #102-105 statistics and recipients, from what was stored.
			r.Get(ApiRoot.V1, "communications/statistics/{id:int}", c =>
			{
				CommunicationRecord rec = Find(s, c.Id());
				return rec == null ? null : Statistics(rec);
			});
			r.Get(ApiRoot.V1, "communications/contactlist", c =>
			{
				CommunicationRecord rec = Find(s, c.Query.Int("communicationid"));
				List<ContactRecipient> page = c.Query.Page((rec?.Contacts ?? new List<ContactRecipient>()).OrderBy(x => x.Name), out int total);
				return new QueryResult<ContactRecipient> { Total = total, Results = page.ToArray() };
			});
			r.Get(ApiRoot.V1, "communications/employeelist", c =>
			{
				CommunicationRecord rec = Find(s, c.Query.Int("communicationid"));
				List<EmployeeRecipient> page = c.Query.Page((rec?.Employees ?? new List<EmployeeRecipient>()).OrderBy(x => x.Name), out int total);
				return new QueryResult<EmployeeRecipient> { Total = total, Results = page.ToArray() };
			});
			r.Get(ApiRoot.V1, "communications/contact/{id:int}", c => s.Communications.SelectMany(x => x.Contacts).FirstOrDefault(x => x.ID == c.Id()));
			r.Get(ApiRoot.V1, "communications/employee/{id:int}", c => s.Communications.SelectMany(x => x.Employees).FirstOrDefault(x => x.ID == c.Id()));
			r.Get(ApiRoot.V1, "communications/recipientcounts/{id:int}", c =>
			{
				CommunicationRecord rec = Find(s, c.Id());
				return rec == null ? null : new RecipientCounts { ContactCount = rec.Contacts.Count, EmployeeCount = rec.Employees.Count };
			});
		}

		private static CommunicationRecord Find(Store s, int id)
		{
			return s.Communications.FirstOrDefault(x => x.Communication.ID == id);
		}

		private static bool AtLocation(Store s, Communication comm, int areaID, int propertyID)
		{
			Area area = s.AreaOf(areaID);
			if (comm.AreaID > 0)
				return s.AreaWithin(areaID, comm.AreaID);
			if (comm.BuildingID > 0)
				return area != null && area.BuildingID == comm.BuildingID;
			return comm.PropertyID <= 0 || (area?.PropertyID ?? propertyID) == comm.PropertyID;
		}

		private static IEnumerable<Contact> Contacts(Store s, Communication comm)
		{
			return s.Contacts.Where(x => comm.TenantID <= 0 || x.TenantID == comm.TenantID)
				.Where(x => AtLocation(s, comm, x.AreaID, x.PropertyID));
		}

		private static IEnumerable<EmployeeRecord> Employees(Store s, Communication comm)
		{
			bool all = comm.RolesToDispatch.Contains(EmployeeRole.All);
			return s.Employees.Where(x => !x.Employee.IsPool && (x.Account == null || x.Account.IsActive))
				.Where(x => comm.PropertyID <= 0 || x.PropertyIDs.Contains(comm.PropertyID))
				.Where(x => all || comm.RolesToDispatch.Contains(x.Employee.Role));
		}

		private static CommunicationCall[] Calls(Communication comm, string email, string sms, string phone)
		{
			var calls = new List<CommunicationCall>();
			if (comm.IsEmail && !string.IsNullOrEmpty(email))
				calls.Add(new CommunicationCall { Status = QUEUED, DeviceType = CommunicationDeviceType.Email, DeviceAddress = email });
			if (comm.IsSms && !string.IsNullOrEmpty(sms))
				calls.Add(new CommunicationCall { Status = QUEUED, DeviceType = CommunicationDeviceType.SMS, DeviceAddress = sms });
			if (comm.IsVoice && !string.IsNullOrEmpty(phone))
				calls.Add(new CommunicationCall { Status = QUEUED, DeviceType = CommunicationDeviceType.Voice, DeviceAddress = phone });
			return calls.ToArray();
		}

		private static ContactRecipient ContactRecipient(Store s, Communication comm, Contact x)
		{
			return new ContactRecipient
			{
				ID = s.NextId("recipient"),
				CommunicationID = comm.ID,
				ContactID = x.ID,
				Name = x.Name,
				Tenant = s.TenantOf(x.TenantID)?.Tenant.Name,
				Property = s.PropertyOf(s.PropertyOfArea(x.AreaID))?.Name ?? x.PropertyName,
				Calls = Calls(comm, x.EmergencyEmail ?? x.Email, x.EmergencySms, x.EmergencyPhone1 ?? x.Phone)
			};
		}

		private static EmployeeRecipient EmployeeRecipient(Store s, Communication comm, EmployeeRecord x)
		{
			return new EmployeeRecipient
			{
				ID = s.NextId("recipient"),
				CommunicationID = comm.ID,
				EmployeeID = x.ID,
				FirstName = x.Employee.FirstName,
				LastName = x.Employee.LastName,
				Role = x.Employee.Role,
				Calls = Calls(comm, x.Employee.EmergencyEmail, x.Employee.EmergencySms, x.Employee.EmergencyPhone1 ?? x.Employee.Phone)
			};
		}

		private static CommunicationStatistics Statistics(CommunicationRecord rec)
		{
			List<CommunicationCall> calls = rec.Contacts.SelectMany(x => x.Calls).Concat(rec.Employees.SelectMany(x => x.Calls)).ToList();
			Communication comm = rec.Communication;
			var stats = new CommunicationStatistics
			{
				TotalRecipients = rec.Contacts.Count + rec.Employees.Count,
				TotalCalls = calls.Count,
				TotalPending = calls.Count(x => x.Status == QUEUED),
				TotalCompleted = calls.Count(x => x.Status != QUEUED && x.Status != FAILED),
				TotalFailed = calls.Count(x => x.Status == FAILED),
				Response1Text = comm.Response1,
				Response2Text = comm.Response2,
				Response3Text = comm.Response3,
				Response4Text = comm.Response4,
				Response5Text = comm.Response5
			};
			int answered = Math.Max(1, calls.Count(x => x.ResponseId > 0));
			stats.Response1Responses = calls.Count(x => x.ResponseId == 1);
			stats.Response2Responses = calls.Count(x => x.ResponseId == 2);
			stats.Response3Responses = calls.Count(x => x.ResponseId == 3);
			stats.Response4Responses = calls.Count(x => x.ResponseId == 4);
			stats.Response5Responses = calls.Count(x => x.ResponseId == 5);
			stats.Response1Percentage = 100f * stats.Response1Responses / answered;
			stats.Response2Percentage = 100f * stats.Response2Responses / answered;
			stats.Response3Percentage = 100f * stats.Response3Responses / answered;
			stats.Response4Percentage = 100f * stats.Response4Responses / answered;
			stats.Response5Percentage = 100f * stats.Response5Responses / answered;
			return stats;
		}
	}
}
