/*
 * Fetches vendors from the remote VendorService on background tasks. A search returns the
 * service's query result, and a single lookup is copied field by field into a VendorView.
 */
using System;
using System.Threading.Tasks;
using Mellatra;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Models;
using Mellatra.Employees.Api.Client;
using Mellatra.Core.Infrastructure;

namespace Mellatra.Core.Repositories.Impl
{
	public class VendorRepositoryImpl : IVendorRepository
	{
		public Task<QueryResult<Vendor>> SearchVendor(DirectorySearchArgs args)
		{
			return Task<QueryResult<Vendor>>.Factory.StartNew(
				() => RemoteFactory.Create<VendorService>().SearchVendor(args).WaitResult()
			);
		}

		/// <summary>
		/// Only the fields listed below are copied from the Vendor into the view.
		/// </summary>
		public Task<VendorView> GetByID(Int32 vendorId)
		{
			return Task<VendorView>.Factory.StartNew(() => {
				var v = RemoteFactory.Create<VendorService>().GetByID(vendorId);
				return new VendorView {
					ID = v.ID,
					Name = v.Name,
					VendorTypeName = v.VendorTypeName,
					Phone = v.Phone,
					Fax = v.Fax,
					AfterDeviceAddress = v.AfterDeviceAddress,
					AfterName = v.AfterName,
					AfterPhone = v.AfterPhone,
					COIContactEmail = v.COIContactEmail,
					COIContactName = v.COIContactName,
					COIContactPhone = v.COIContactPhone
				};
			});
		}
	}
}
