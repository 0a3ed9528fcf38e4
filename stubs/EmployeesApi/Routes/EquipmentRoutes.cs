// Stands in for the remote Employees API server: equipment and asset tags.
using System;
using System.Collections.Generic;
using System.Linq;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	public static class EquipmentRoutes
	{
		/// <summary>The app's "all floors/suites" choice in the equipment search.</summary>
		private static bool IsAll(string value)
		{
			return string.IsNullOrWhiteSpace(value) || value.Trim().Equals("all", StringComparison.OrdinalIgnoreCase)
				|| value.Trim().StartsWith("-", StringComparison.Ordinal);
		}

		public static void Map(Router r, Store s)
		{
			// #63 scan: one piece found at the user's properties / found elsewhere / not found.
			r.Get(ApiRoot.V1, "workorderpm/equipmentforassetcode", c =>
			{
				string code = c.Query.Text("assetCode");
				Equipment eq = code == null ? null : s.Equipment.FirstOrDefault(x => string.Equals(x.AssetCode, code, StringComparison.OrdinalIgnoreCase));
				if (eq == null)
					return new AssetCodeSearchResult { Code = AssetCodeSearchResultCode.AssetTagNotFound };
				s.Enrich(eq);
				if (!c.User.PropertyIDs.Contains(eq.PropertyID))
					return new AssetCodeSearchResult { Code = AssetCodeSearchResultCode.EquimentNotScopedToYourProperty };
				return new AssetCodeSearchResult { Code = AssetCodeSearchResultCode.Success, Equipment = eq };
			});

			// #64 equipment at a location (to attach a scanned tag to).
			r.Post(ApiRoot.V1, "workorderpm/equipments", c =>
			{
				var p = c.Read<EquipmentSearchParameters>();
				if (p == null || p.PropertyId <= 0)
					return new EquipmentSearchResult { Code = EquipmentSearchResultCode.MissingParameters, EquipmentList = new Equipment[0] };

				Equipment[] list = s.Equipment.Where(x => x.IsActive).Select(s.Enrich)
					.Where(x => x.PropertyID == p.PropertyId)
					.Where(x => p.BuildingId <= 0 || x.BuildingId == p.BuildingId)
					.Where(x => IsAll(p.Floor) || string.Equals(x.Floor, p.Floor, StringComparison.OrdinalIgnoreCase))
					.Where(x => IsAll(p.Suite) || string.Equals(x.Suite, p.Suite, StringComparison.OrdinalIgnoreCase))
					.OrderBy(x => x.Description)
					.Select(s.Brief)
					.ToArray();
				return new EquipmentSearchResult { Code = EquipmentSearchResultCode.Success, EquipmentList = list };
			});

			// #65 full record.
			r.Get(ApiRoot.V1, "workorderpm/retrieve/{id:int}", c =>
			{
				Equipment eq = s.EquipmentOf(c.Id());
				return eq == null ? null : s.Enrich(eq);
			});

			// #66 attach an asset tag (a tag belongs to one piece of equipment).
			r.Post(ApiRoot.V1, "equipment/assignassetcode", c =>
			{
				var args = c.Read<EquipmentAssetCode>();
				Equipment eq = args == null ? null : s.EquipmentOf(args.EquipmentId);
				if (eq == null || string.IsNullOrWhiteSpace(args.AssetCode))
					return Answers.Failed("Equipment", "The equipment or asset code is missing.");
				Equipment holder = s.Equipment.FirstOrDefault(x => x.ID != eq.ID && string.Equals(x.AssetCode, args.AssetCode.Trim(), StringComparison.OrdinalIgnoreCase));
				if (holder != null)
					return Answers.Failed("AssetCodeAlreadyAssigned", $"The asset code is already assigned to {holder.Description}.");

				eq.AssetCode = args.AssetCode.Trim();
				eq.DateUpdated = DateTime.Now;
				foreach (WorkOrderPm wo in s.WorkOrdersPm.Where(x => x.EquipmentID == eq.ID && x.DateCompleted == null))
				{
					wo.AssetCode = eq.AssetCode;
					s.Touch("workorderpm", wo.ID);
				}
				return Answers.Saved(eq.ID);
			});

			// #67-70
			r.Get(ApiRoot.V1, "equipment/workorders", c => s.EquipmentWorkOrders(c.Query.Int("equipmentId"), history: false).ToList());
			r.Get(ApiRoot.V1, "equipment/workhistory", c => s.EquipmentWorkOrders(c.Query.Int("equipmentId"), history: true).ToList());
			r.Get(ApiRoot.V1, "equipment/attachments", c => s.EquipmentAttachments.Where(x => x.EquipmentID == c.Query.Int("equipmentId")).ToList());
			r.Get(ApiRoot.V1, "equipment/gauges", c =>
			{
				int equipmentId = c.Query.Int("equipmentId");
				HashSet<int> wos = new HashSet<int>(s.WorkOrdersPm.Where(x => x.EquipmentID == equipmentId).Select(x => x.ID));
				// Each gauge of the equipment (its ID is the gauge's) with its latest reading.
				return s.GaugeReadings.Where(x => wos.Contains(x.WorkOrderID))
					.GroupBy(x => x.GaugeId)
					.Select(g =>
					{
						GaugeReading gauge = Infrastructure.Json.Copy(g.OrderByDescending(x => x.Value.HasValue).ThenByDescending(x => x.DateReadingTaken).First());
						gauge.ID = g.Key;
						return gauge;
					})
					.OrderBy(x => x.GaugeTitle)
					.ToList();
			});

			// #71 equipment attachment files.
			r.Get(ApiRoot.V1, "equipmentattachments/download/{id:int}", c => Download(s, c));
			r.Get(ApiRoot.V1, "equipmentattachments/downloadfile/{id:int}", c => Download(s, c));
		}

		private static object Download(Store s, Call c)
		{
			return s.Files.TryGetValue("equipmentattachment:" + c.Id(), out StoredFile f) ? Answers.File(c.Http, f) : null;
		}
	}
}
