// Stands in for the remote Employees API server: everything it holds, loaded from seed.json and kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;
using Mellatra.Employees.Api.Client.v2Models.Inspections.SyncModels;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Infrastructure;
using Newtonsoft.Json;

namespace Mellatra.Stubs.EmployeesApi.Data
{
	/// <summary>
	/// The server's state. The public lists are also the sections of seed.json. Every handler runs under lock(store).
	/// Each synced entity has a version (bumped by <see cref="Touch"/>) that the sync diff compares.
	/// </summary>
	public partial class Store
	{
		public Company Company { get; set; } = new Company();
		public List<Property> Properties { get; set; } = new List<Property>();
		public List<Building> Buildings { get; set; } = new List<Building>();
		public List<Area> Areas { get; set; } = new List<Area>();
		public List<EmployeeRecord> Employees { get; set; } = new List<EmployeeRecord>();
		public List<TenantRecord> Tenants { get; set; } = new List<TenantRecord>();
		public List<Contact> Contacts { get; set; } = new List<Contact>();
		public List<Vendor> Vendors { get; set; } = new List<Vendor>();
		public List<RequestTypeRecord> RequestTypes { get; set; } = new List<RequestTypeRecord>();
		public List<Trade> Trades { get; set; } = new List<Trade>();
		public List<Service> Services { get; set; } = new List<Service>();
		public List<LeaseRecord> Leases { get; set; } = new List<LeaseRecord>();
		public List<WorkOrderTr> WorkOrdersTr { get; set; } = new List<WorkOrderTr>();
		public List<WorkOrderPm> WorkOrdersPm { get; set; } = new List<WorkOrderPm>();
		public List<WoHistory> Histories { get; set; } = new List<WoHistory>();
		public List<Message> Messages { get; set; } = new List<Message>();
		public List<FileAttachment> FileAttachments { get; set; } = new List<FileAttachment>();
		public List<WorkOrderService> WorkOrderServices { get; set; } = new List<WorkOrderService>();
		public List<PmTask> PmTasks { get; set; } = new List<PmTask>();
		/// <summary>Estimated minutes of PM tasks by task id (the app's PmTask does not carry them).</summary>
		public Dictionary<int, int> PmTaskMinutes { get; set; } = new Dictionary<int, int>();
		public List<PmScheduledItem> PmScheduledItems { get; set; } = new List<PmScheduledItem>();
		public List<GaugeReading> GaugeReadings { get; set; } = new List<GaugeReading>();
		public List<Equipment> Equipment { get; set; } = new List<Equipment>();
		public List<EquipmentAttachment> EquipmentAttachments { get; set; } = new List<EquipmentAttachment>();
		public List<EquipmentSchedule> EquipmentSchedules { get; set; } = new List<EquipmentSchedule>();
		public List<TemplateSM> InspectionTemplates { get; set; } = new List<TemplateSM>();
		public List<InspectionSM> Inspections { get; set; } = new List<InspectionSM>();
		public List<InspectionTaskSM> InspectionTasks { get; set; } = new List<InspectionTaskSM>();
		public List<CommunicationType> CommunicationTypes { get; set; } = new List<CommunicationType>();
		public List<CommunicationTemplateRecord> CommunicationTemplates { get; set; } = new List<CommunicationTemplateRecord>();
		public List<CommunicationRecord> Communications { get; set; } = new List<CommunicationRecord>();

		/// <summary>File content by key "fileattachment:ID", "equipmentattachment:ID" or "taskattachment:ID".</summary>
		public Dictionary<string, StoredFile> Files { get; set; } = new Dictionary<string, StoredFile>();

		[JsonIgnore] public Dictionary<int, GeoDispatchConfig> GeoDispatch { get; } = new Dictionary<int, GeoDispatchConfig>();
		[JsonIgnore] public List<KeyValuePair<int, GeoLocation>> Locations { get; } = new List<KeyValuePair<int, GeoLocation>>();

		/// <summary>Requests a real server would forward elsewhere (push notifications, SMS/e-mail, sign-outs).</summary>
		[JsonIgnore] public List<OutboxEntry> Outbox { get; } = new List<OutboxEntry>();

		[JsonIgnore] public AuthService Auth { get; private set; }
		[JsonIgnore] public SyncEngine Sync { get; } = new SyncEngine();

		private readonly Dictionary<string, long> versions = new Dictionary<string, long>();
		private readonly Dictionary<string, int> lastIds = new Dictionary<string, int>();
		private long clock = 1;

		public static Store Load(string seedPath)
		{
			Store store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(seedPath), Json.Read);
			store.Auth = new AuthService(() => store.Employees);
			store.Prepare();
			return store;
		}

		private void Prepare()
		{
			foreach (Area a in Areas)
			{
				Building b = Buildings.FirstOrDefault(x => x.ID == a.BuildingID);
				if (b != null)
				{
					a.BuildingName = b.Name;
					a.PropertyID = b.PropertyID;
				}
				a.PropertyName = PropertyOf(a.PropertyID)?.Name;
			}

			foreach (InspectionSM i in Inspections)
				i.Histories = i.Histories ?? new List<Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels.InspectionHistoryVM>();
			foreach (InspectionTaskSM t in InspectionTasks)
				t.Attachments = t.Attachments ?? new List<Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels.TaskAttachmentMetadataVM>();
			foreach (TemplateSM t in InspectionTemplates)
			{
				t.ScaleDefinitions = t.ScaleDefinitions ?? new List<Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels.ScaleDefinitionVM>();
				t.Sections = t.Sections ?? new List<Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels.TemplateSectionVM>();
				foreach (var s in t.Sections)
					s.Tasks = s.Tasks ?? new List<Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels.TemplateSectionTaskVM>();
			}
			foreach (PmTask t in PmTasks)
				t.TaskLines = t.TaskLines ?? new PmTaskLine[0];
			foreach (FileAttachment fa in FileAttachments)
				fa.FileSize = Files.TryGetValue("fileattachment:" + fa.ID, out StoredFile f) ? f.Content.Length : 0;
			foreach (EquipmentAttachment ea in EquipmentAttachments)
				ea.FileSize = Files.TryGetValue("equipmentattachment:" + ea.ID, out StoredFile f) ? f.Content.Length : 0;

			// Ids go on from the highest seeded one; TR and PM work orders share one id space (history refers to both).
			Seen("workorder", WorkOrdersTr.Select(x => x.ID).Concat(WorkOrdersPm.Select(x => x.ID)));
			Seen("request", WorkOrdersTr.Select(x => x.RequestID));
			Seen("wohistory", Histories.Select(x => x.ID));
			Seen("message", Messages.Select(x => x.ID));
			Seen("fileattachment", FileAttachments.Select(x => x.ID));
			Seen("equipmentattachment", EquipmentAttachments.Select(x => x.ID));
			Seen("woservice", WorkOrderServices.Select(x => x.ID));
			Seen("pmtask", PmTasks.Select(x => x.ID));
			Seen("pmtaskline", PmTasks.SelectMany(x => x.TaskLines).Select(x => x.ID));
			Seen("pmscheduleditem", PmScheduledItems.Select(x => x.ID));
			Seen("gaugereading", GaugeReadings.Select(x => x.ID));
			Seen("inspection", Inspections.Select(x => x.ID));
			Seen("inspectionhistory", Inspections.SelectMany(x => x.Histories).Select(x => x.HistoryId));
			Seen("inspectiontask", InspectionTasks.Select(x => x.ID));
			Seen("taskattachment", InspectionTasks.SelectMany(x => x.Attachments).Select(x => x.AttachmentId));
			Seen("communication", Communications.Select(x => x.Communication.ID));
			Seen("recipient", Communications.SelectMany(x => x.Contacts.Select(c => c.ID).Concat(x.Employees.Select(e => e.ID))));
			Seen("displayid", WorkOrdersTr.Select(x => ParseInt(x.DisplayID)).Concat(WorkOrdersPm.Select(x => ParseInt(x.DisplayID))));
		}

		private static int ParseInt(string s)
		{
			return int.TryParse(new string((s ?? string.Empty).Where(char.IsDigit).ToArray()), out int i) ? i : 0;
		}

		private void Seen(string kind, IEnumerable<int> ids)
		{
			lastIds[kind] = Math.Max(lastIds.TryGetValue(kind, out int last) ? last : 0, ids.DefaultIfEmpty(0).Max());
		}

		/// <summary>A new id for the kind (the server ignores incoming ids of 0 or less and assigns its own).</summary>
		public int NextId(string kind)
		{
			int id = (lastIds.TryGetValue(kind, out int last) ? last : 0) + 1;
			lastIds[kind] = id;
			return id;
		}

		/// <summary>Marks an entity changed, so the next pull of its route sends it as an update.</summary>
		public void Touch(string kind, int id)
		{
			versions[kind + ":" + id] = ++clock;
		}

		public long Version(string kind, int id)
		{
			return versions.TryGetValue(kind + ":" + id, out long v) ? v : 1;
		}

		public void Record(string kind, int employeeID, int entityID, string detail)
		{
			Outbox.Add(new OutboxEntry { Date = DateTime.Now, Kind = kind, EmployeeID = employeeID, EntityID = entityID, Detail = detail });
		}

		// Look-ups

		public Property PropertyOf(int id) => Properties.FirstOrDefault(x => x.ID == id);
		public Area AreaOf(int id) => Areas.FirstOrDefault(x => x.ID == id);

		/// <summary>Whether an area lies within a location area: itself, or the area of its floor (suite "") or of its building (floor and suite "").</summary>
		public bool AreaWithin(int areaID, int locationID)
		{
			if (areaID == locationID)
				return true;
			Area area = AreaOf(areaID), location = AreaOf(locationID);
			if (area == null || location == null || area.BuildingID != location.BuildingID || !string.IsNullOrEmpty(location.Suite))
				return false;
			return string.IsNullOrEmpty(location.Floor) || location.Floor == area.Floor;
		}

		public EmployeeRecord EmployeeOf(int id) => Employees.FirstOrDefault(x => x.ID == id);
		public TenantRecord TenantOf(int id) => Tenants.FirstOrDefault(x => x.Tenant.ID == id);
		public Contact ContactOf(int id) => Contacts.FirstOrDefault(x => x.ID == id);
		public Equipment EquipmentOf(int id) => Equipment.FirstOrDefault(x => x.ID == id);
		public WorkOrderTr TrOf(int id) => WorkOrdersTr.FirstOrDefault(x => x.ID == id);
		public WorkOrderPm PmOf(int id) => WorkOrdersPm.FirstOrDefault(x => x.ID == id);
		public InspectionSM InspectionOf(int id) => Inspections.FirstOrDefault(x => x.ID == id);
		public InspectionTaskSM InspectionTaskOf(int id) => InspectionTasks.FirstOrDefault(x => x.ID == id);
		public TemplateSM TemplateOf(int id) => InspectionTemplates.FirstOrDefault(x => x.ID == id);
	}
}
