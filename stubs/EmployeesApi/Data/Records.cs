// Stands in for the remote Employees API server: the server-side facts the app's data classes do not carry.
using System;
using System.Collections.Generic;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Stubs.EmployeesApi.Data
{
	public class Company
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public string ShortName { get; set; }
		/// <summary>The company signs in through its identity provider (the login screen offers SSO).</summary>
		public bool SsoEnabled { get; set; }
	}

	/// <summary>A tenant and the areas it occupies (which properties/buildings/floors it is found at).</summary>
	public class TenantRecord
	{
		public Tenant Tenant { get; set; }
		public List<int> AreaIDs { get; set; } = new List<int>();
		public bool IsTaxExempt { get; set; }
	}

	/// <summary>A request type and the properties offering it (none listed: all).</summary>
	public class RequestTypeRecord
	{
		public RequestType RequestType { get; set; }
		public List<int> PropertyIDs { get; set; } = new List<int>();
		public bool IsBillable { get; set; }
	}

	public class LeaseRecord
	{
		public Lease Lease { get; set; }
		public int TenantID { get; set; }
	}

	public class CommunicationTemplateRecord
	{
		public CommunicationTemplate Template { get; set; }
		public int TypeID { get; set; }
		public List<int> PropertyIDs { get; set; } = new List<int>();
	}

	/// <summary>A communication that was sent, with the recipients chosen from its criteria.</summary>
	public class CommunicationRecord
	{
		public Communication Communication { get; set; }
		public List<ContactRecipient> Contacts { get; set; } = new List<ContactRecipient>();
		public List<EmployeeRecipient> Employees { get; set; } = new List<EmployeeRecipient>();
	}

	/// <summary>A PM schedule of a piece of equipment: shown as a virtual work order until made real.</summary>
	public class EquipmentSchedule
	{
		public int ID { get; set; }
		public int EquipmentID { get; set; }
		public string Title { get; set; }
		public string Instructions { get; set; }
		public int TradeID { get; set; }
		public int Priority { get; set; }
		public string Frequency { get; set; }
		public int Period { get; set; }
		public DateTime DateNext { get; set; }
		public int EmployeeAssignedID { get; set; }
		public List<WorkOrderTask> Tasks { get; set; } = new List<WorkOrderTask>();
	}

	/// <summary>File content kept in memory: work-order attachments, equipment attachments, inspection task attachments.</summary>
	public class StoredFile
	{
		public string FileName { get; set; }
		public string ContentType { get; set; }
		public byte[] Content { get; set; }

		/// <summary>Seed convenience: text content.</summary>
		public string Text { set { Content = System.Text.Encoding.UTF8.GetBytes(value ?? string.Empty); } }
	}

	/// <summary>What a real server would forward to other systems (push to a technician, SMS/e-mail/voice, sign-out).</summary>
	public class OutboxEntry
	{
		public DateTime Date { get; set; }
		public string Kind { get; set; }
		public int EmployeeID { get; set; }
		public int EntityID { get; set; }
		public string Detail { get; set; }
	}
}
