/*
 * Wraps TenantService lookups by property, by location, by ID and by free search, each run inside
 * Task.Factory.StartNew. Property and location results become GenericListView items, an ID lookup
 * becomes a TenantView, and the search returns the service's QueryResult unchanged.
 */
using Mellatra.Core.Repositories;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Client;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Mellatra.Employees.Api.Models;
using Mellatra.Employees.Api.Client.Models;

namespace Mellatra.Core.Repositories.Impl
{
	public class TenantRepositoryImpl : ITenantRepository
	{
		public Task<IEnumerable<GenericListView>> GetByProperty(int propertyID)
		{
			return Task<IEnumerable<GenericListView>>.Factory.StartNew(() =>
				RemoteFactory.Create<TenantService>()
					.GetByPropertyAsync(propertyID)
					.WaitResult()
					.Select(x => new GenericListView() { ID = x.ID, Name = x.Name })
			);
		}

		public Task<QueryResult<Tenant>> SearchTenant(DirectorySearchArgs args)
		{
			return Task<QueryResult<Tenant>>.Factory.StartNew(() =>
				RemoteFactory.Create<TenantService>()
					.SearchTenant(args)
					.WaitResult()
			);
		}

		/// <summary>
		/// Copies ID, Name, Phone, Notes and PropertyName from the service's tenant into a new
		/// TenantView.
		/// </summary>
		public Task<TenantView> GetByID(int tenantId)
		{
			return Task<TenantView>.Factory.StartNew(() => 
			{
				var obj = RemoteFactory.Create<TenantService>().GetByID(tenantId);

				return new TenantView
				{
					ID = obj.ID,
					Name = obj.Name,
					Phone = obj.Phone,
					Notes = obj.Notes,
					PropertyName = obj.PropertyName
				};
			});
			
		}

		/// <summary>
		/// buildingId and areaId default to 0 and are sent to the service unchanged; the filter
		/// always sets Module to PM.
		/// </summary>
		public Task<IEnumerable<GenericListView>> GetByPropertyBuildingFloor(int propertyId, int buildingId = 0, int areaId = 0)
		{
			return Task<IEnumerable<GenericListView>>.Factory.StartNew(() =>
				{
					var tenants = RemoteFactory.Create<TenantService>().GetTenantsByLocation(new TenantFilterArgs()
					{
						PropertyId = propertyId,
						BuildingId = buildingId,
						AreaId = areaId,
						Module = Employees.Api.Client.Models.Module.PM
					});

					return tenants.Select(x => new GenericListView() { ID = x.ID, Name = x.Name });
				}
			);
		}
	}
}
