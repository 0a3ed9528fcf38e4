using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for VendorRepository.
	/// You should be using this repository to:
	/// 1. Retrieve lookup information for vendors
	/// </summary>
	public interface IVendorRepository
	{
		/// <summary>
		/// Gets list of vendors based on the keyword
		/// </summary>
		/// <returns>DirectorySearchArgs and Vendor with total count and result</returns>
		Task<QueryResult<Vendor>> SearchVendor(DirectorySearchArgs args);

		/// <summary>
		/// Gets the associated vendor with information based on the vendorId
		/// </summary>
		/// <returns>VendorViewModel</returns>
		Task<VendorView> GetByID(int vendorId);
	}
}
