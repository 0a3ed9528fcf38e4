using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for SSOEmailVerificationRepository
	/// </summary>
	public interface ISSOEmailVerificationRepository
	{
		/// <summary>
		/// Gets if the user has been required to verify and update their email upon SSO signin
		/// The user has not performed this yet
		/// </summary>
		Task<bool> RequiresVerification();

		/// <summary>
		/// Updates and sends a verification email to the employee
		/// </summary>
		Task<SSOEmailUpdateSendResult> UpdateSendVerification(SSOEmailUpdateSendArgs ssoEmailUpdateSendArgs);
	}
}
