// Stands in for the remote Employees API server: a user account (credentials and the flags of its login result).
using Mellatra.Employees.Api.Models;

namespace Mellatra.Stubs.EmployeesApi.Data
{
	public class Account
	{
		public string Domain { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public bool IsActive { get; set; } = true;
		public string Email { get; set; }

		/// <summary>False until the owner confirms the primary e-mail; the app then asks for it to be verified.</summary>
		public bool EmailVerified { get; set; } = true;

		/// <summary>The feature flags and permissions sent back on login; identity fields are filled by the server.</summary>
		public MobileLoginResult Login { get; set; }

		/// <summary>Last device token and agent reported by a login (push registration travels in the login body).</summary>
		public string FcmDeviceId { get; set; }
		public string UserAgent { get; set; }
		public string Version { get; set; }
	}
}
