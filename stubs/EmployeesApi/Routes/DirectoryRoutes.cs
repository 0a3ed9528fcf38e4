// Stands in for the remote Employees API server: the directory (tenants, contacts, vendors) and request types.
using System;
using System.Collections.Generic;
using System.Linq;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi.Data;
using Mellatra.Stubs.EmployeesApi.Infrastructure;

namespace Mellatra.Stubs.EmployeesApi.Routes
{
	public static class DirectoryRoutes
	{
		public static void Map(Router r, Store s)
		{
			// #86-89 tenants
			r.Get(ApiRoot.V1, "tenants/search", c =>
			{
				int tenantId = c.Query.Int("tenantid");
				string name = c.Query.Text("name");
				IEnumerable<Tenant> list = TenantsIn(s, c.User, c.Query.PropertyID)
					.Where(x => tenantId <= 0 || x.ID == tenantId)
					.Where(x => QueryArgs.Like(x.Name, name));
				return Page(c, list.OrderBy(x => x.Name));
			});
			r.Get(ApiRoot.V1, "tenants/retrieve/{id:int}", c =>
			{
				TenantRecord t = s.TenantOf(c.Id());
				return t == null ? null : Enrich(s, t);
			});
			r.Get(ApiRoot.V1, "tenants/properties/{id:int}", c => TenantsIn(s, c.User, c.Id()).OrderBy(x => x.Name).ToList());
			r.Get(ApiRoot.V1, "tenants/locations", c =>
			{
				QueryArgs q = c.Query;
				string module = q.Text("module");
				HashSet<int> mine = s.PropertyIDsOf(c.User);
				HashSet<int> areas = new HashSet<int>(s.Areas
					.Where(a => mine.Contains(a.PropertyID))
					.Where(a => q.PropertyID <= 0 || a.PropertyID == q.PropertyID)
					.Where(a => q.Int("buildingid") <= 0 || a.BuildingID == q.Int("buildingid"))
					.Where(a => q.Int("areaid") <= 0 || s.AreaWithin(a.ID, q.Int("areaid")))
					.Where(a => module == null || !module.Equals("Pm", StringComparison.OrdinalIgnoreCase) || s.PropertyOf(a.PropertyID)?.HasPM == true)
					.Where(a => module == null || !module.Equals("TR", StringComparison.OrdinalIgnoreCase) || s.PropertyOf(a.PropertyID)?.HasTR == true)
					.Select(a => a.ID));
				return s.Tenants.Where(t => t.AreaIDs.Any(areas.Contains)).Select(t => Enrich(s, t)).OrderBy(x => x.Name).ToList();
			});

			// #90-92 contacts
			r.Get(ApiRoot.V1, "contacts/search", c =>
			{
				int tenantId = c.Query.Int("tenantid");
				string name = c.Query.Text("name");
				HashSet<int> mine = s.PropertyIDsOf(c.User);
				IEnumerable<Contact> list = s.Contacts.Select(x => Enrich(s, x))
					.Where(x => mine.Contains(x.PropertyID))
					.Where(x => c.Query.PropertyID <= 0 || x.PropertyID == c.Query.PropertyID)
					.Where(x => tenantId <= 0 || x.TenantID == tenantId)
					.Where(x => QueryArgs.Like(x.Name, name) || QueryArgs.Like(x.TenantName, name));
				return Page(c, list.OrderBy(x => x.Name));
			});
			r.Get(ApiRoot.V1, "contacts/retrieve/{id:int}", c =>
			{
				Contact contact = s.ContactOf(c.Id());
				return contact == null ? null : Enrich(s, contact);
			});
			r.Get(ApiRoot.V1, "contacts/tenants/{id:int}", c => s.Contacts.Where(x => x.TenantID == c.Id())
				.Select(x => Enrich(s, x)).OrderBy(x => x.Name).ToList());

			// #93, #94 vendors (company-wide)
			r.Get(ApiRoot.V1, "vendors/search", c =>
			{
				string name = c.Query.Text("name");
				return Page(c, s.Vendors.Where(x => QueryArgs.Like(x.Name, name) || QueryArgs.Like(x.VendorTypeName, name)).OrderBy(x => x.Name));
			});
			r.Get(ApiRoot.V1, "vendors/retrieve/{id:int}", c => s.Vendors.FirstOrDefault(x => x.ID == c.Id()));

			// #95 request types offered at a property
			r.Get(ApiRoot.V1, "requesttypes/properties/{id:int}", c => s.RequestTypes
				.Where(x => x.PropertyIDs.Count == 0 || x.PropertyIDs.Contains(c.Id()))
				.Select(x => x.RequestType).OrderBy(x => x.Description).ToList());
		}

		private static QueryResult<T> Page<T>(Call c, IEnumerable<T> list) where T : class
		{
			List<T> page = c.Query.Page(list, out int total);
			return new QueryResult<T> { Total = total, Results = page.ToArray() };
		}

		/// <summary>Tenants with an area at the property (or at any of the user's properties).</summary>
		private static IEnumerable<Tenant> TenantsIn(Store s, EmployeeRecord user, int propertyID)
		{
			HashSet<int> props = propertyID > 0 ? new HashSet<int> { propertyID } : s.PropertyIDsOf(user);
			return s.Tenants.Where(t => t.AreaIDs.Any(a => props.Contains(s.PropertyOfArea(a)))).Select(t => Enrich(s, t));
		}

		private static Tenant Enrich(Store s, TenantRecord t)
		{
			List<int> props = t.AreaIDs.Select(s.PropertyOfArea).Where(x => x > 0).Distinct().ToList();
			t.Tenant.PropertyCount = props.Count;
			t.Tenant.PropertyName = props.Count == 1 ? s.PropertyOf(props[0])?.Name : null;
			return t.Tenant;
		}

		private static Contact Enrich(Store s, Contact c)
		{
			Area area = s.AreaOf(c.AreaID);
			if (area != null)
			{
				c.PropertyID = area.PropertyID;
				c.PropertyName = area.PropertyName;
				c.BuildingID = area.BuildingID;
				c.BuildingName = area.BuildingName;
				c.Floor = area.Floor;
				c.Suite = area.Suite;
			}
			c.TenantName = s.TenantOf(c.TenantID)?.Tenant.Name;
			return c;
		}
	}
}
