using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for UserRepository.
	/// You should be using this repository to:
	/// 1. Signout from the application
	/// 2. Authenticate user to login
	/// 3. Refresh token to retrieve token overwith server side timeout
	/// 4. Update dynamic login properties, to load obscure args from login authentication for offline
	/// </summary>
	public interface IUserRepository
	{
		/// <summary>
		/// Signs out from the application.
		/// </summary>
		Task SignOut();

		/// <summary>
		/// Provides server token to login with login authentication.
		/// </summary>
		/// <param name="userName">User name</param>
		/// <param name="passWord">Password</param>
		/// <returns>View model of the user</returns>
		Task<MobileLoginResult> Login(string userName, string passWord);

		/// <summary>
		/// Provides server token to login to the login authentication using access token and refresh token
		/// </summary>
		/// <param name="accessToken">Access token</param>
		/// <param name="refreshToken">Refresh token</param>
		/// <returns>View model of the user</returns>
		Task<MobileLoginResult> LoginSso(string accessToken, string refreshToken);
		/// <summary>
		/// Gets the list of sso user and providers that is associated with the email
		/// </summary>
		/// <param name="email">The user's email</param>
		/// <returns>SingleSignOnData</returns>
		Task<SingleSignOnData> SingleSignOnWithEmail(string email);

		/// <summary>
		/// Authenticate the token to proceed with authentication based on its response
		/// </summary>
		/// <param name="data">SingleSignOnData</param>
		/// <returns>AuthenticationResult</returns>
		Task<AuthenticationResult> AuthenticationToken(SingleSignOnData data);

		/// <summary>
		/// Called after the user has logged into the application.
		/// </summary>
		Task LoginUpdate();

		/// <summary>
		/// Provides server token to login with refresh token.
		/// </summary>
		/// <param name="refreshToken">Refresh token</param>
		Task<string> RefreshToken(string refreshToken);

		/// <summary>
		/// endpoint to get all the pool for PMTr
		/// saving to local database
		/// </summary>
		/// <param name="employeeID">employee ID needed to call to the endpoint</param>
		void AddOrUpdatePools(int employeeID);

		/// <summary>
		/// Gets the SSO feature flag as an SSOFeatureFlagResult.
		/// </summary>
		Task<SSOFeatureFlagResult> FetchSSOFeatureFlag();
	}
}
