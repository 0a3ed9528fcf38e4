/*
 * Each constant holds the same text as its own name, e.g. Lease is "Lease". Renaming a constant
 * does not change the key it looks up; only changing its value does.
 */
namespace Mellatra.Core.ViewModels
{
	/// <summary>
	/// Keys of the string resources that the view models look up.
	/// </summary>
	public static class ViewModelConstants
	{
		public const string Error = "Error";
		public const string Warning = "Warning";
		public const string NoBillableServices = "NoBillableServices";
		public const string NO_INTERNET_SERVICE_LIST = "NO_INTERNET_SERVICE_LIST";
		public const string INACTIVE_LEASE_MSG = "INACTIVE_LEASE_MSG";
		public const string MISSING_LEASE_MSG = "MISSING_LEASE_MSG";
		public const string TotalServiceAmount = "TotalServiceAmount";
		public const string Lease = "Lease";
		public const string NoLeaseSelected = "NoLeaseSelected";
		public const string InactiveLeaseSelected = "InactiveLeaseSelected";
	}
}
