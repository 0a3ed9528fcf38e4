/*
 * Runs the remote login, single sign-on, token refresh and feature-flag calls on background tasks,
 * and records the signed-in user in AppGlobal. Login and LoginSso build their request through
 * DoLogin or DoLoginWithAccessToken. These helpers add the device info, the assembly version and
 * the push token, and time the call with Serilog. A successful result is wrapped in a UserInfo and
 * passed to AppGlobal.InitializeUser. As an offline repository, this class skips the initial sync,
 * and each later pull runs LoginUpdate synchronously to log in again with the stored credentials.
 */
using System;
using System.Threading.Tasks;
using System.Reflection;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using Acr.Settings;
using Serilog;
using Mellatra;
using Mellatra.Core;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api;
using Mellatra.Employees.Api.Models;
using Mellatra.Employees.Api.Client;
using SerilogTimings.Extensions;


namespace Mellatra.Core.Repositories.Impl
{
	public class UserRepositoryImpl : AbstractOfflineRepository, IUserRepository
	{
		/// <summary>
		/// Read once from the executing assembly and sent with every login request.
		/// </summary>
		private static readonly String Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		private const String PUSH_NOTIFICATION_TOKEN = "PushNotificationToken";

		/// <summary>
		/// Always returns true, so the push token is written to FcmDeviceId and not to
		/// PushNotificationToken.
		/// </summary>
		private Boolean UseFcmPushToken
		{
			get
			{
				return true;
			}
		}
		
		public UserRepositoryImpl (IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider) : base (databaseProvider, settingsProvider)
		{
		}

		/// <summary>
		/// Runs the SAML token lookup on a thread-pool task and returns the service result as it
		/// is, without storing anything.
		/// </summary>
		public Task<SingleSignOnData> SingleSignOnWithEmail(string email)
		{
			return Task<SingleSignOnData>.Factory.StartNew (
				() => {
					var token = RemoteFactory.CreateNew<SingleSignOnService>().GetSamlToken(email);

					return token;
				}
			);
		}

		public Task<AuthenticationResult> AuthenticationToken(SingleSignOnData data)
		{
			return Task<AuthenticationResult>.Factory.StartNew (
				() => {
					var token = RemoteFactory.CreateNew<AuthenticationService>(Constants.Authentication_BASE_URL).Authenticate(data);

					return token;
				}
			);
		}

		/// <summary>
		/// On success, the access and refresh tokens are stored with LoginType.Sso. For any other
		/// code, the result is returned and the current user is left unchanged.
		/// </summary>
		public Task<MobileLoginResult> LoginSso(String accessToken, String refreshToken)
		{
			return Task<MobileLoginResult>.Factory.StartNew(
				() => {
					var result = DoLoginWithAccessToken(accessToken, AppGlobal.GetPushToken());
					if (result.Code == LoginResultCode.Success)
					{
						// Set the user as soon as we receive the ID so that all subsequent service calls have the right credentials
						AppGlobal.InitializeUser(new UserInfo(result, accessToken, LoginType.Sso, refreshToken));
					}

					return result;
				}
			);
		}

		/// <summary>
		/// Used by both LoginSso and LoginUpdate. The access token is sent separately from the
		/// args. The service result is returned whatever its code, and an error is logged first
		/// when the code is not Success.
		/// </summary>
		public MobileLoginResult DoLoginWithAccessToken(String accessToken, String pushToken)
		{
			var loginArgs = new MobileLoginArgs 
			{
				UserAgent = AppGlobal.SysServices.DeviceInfo,
				Version = Version
			};

			if (UseFcmPushToken)
			{
				loginArgs.FcmDeviceId = pushToken;
			}
			else
			{
				loginArgs.PushNotificationToken = pushToken;
			}

            // SerilogTimings logs at Information when Complete is called. If the scope is disposed
            // without Complete, for example because Login throws, it logs the operation as
            // abandoned at Warning.
            using (var op = Log.OperationAt(Serilog.Events.LogEventLevel.Information, Serilog.Events.LogEventLevel.Warning).Begin("DoLogin {args}", loginArgs))
			{
				var result = RemoteFactory.Create<MobileService>().Login(loginArgs, accessToken);

				if (result.Code != LoginResultCode.Success)
                    Log.Error("DoLogin failed with code={LoginResult}", result.Code);

                op.Complete();

				return result;
			}
		}

		/// <summary>
		/// A successful username login stores the password in UserInfo together with an empty
		/// refresh token.
		/// </summary>
		public Task<MobileLoginResult> Login(String userName, String passWord)
		{
			return Task<MobileLoginResult>.Factory.StartNew (
				() => {
					var result = DoLogin(userName, passWord, AppGlobal.GetPushToken());
					if (result.Code == LoginResultCode.Success)
					{
						// Set the user as soon as we receive the ID so that all subsequent service calls have the right credentials
						AppGlobal.InitializeUser(new UserInfo(result, passWord, LoginType.UserName, ""));						
					}

					return result;
				}
			);
		}

		private MobileLoginResult DoLogin(String userName, String passWord, String pushToken)
		{
			var loginArgs = new MobileLoginWithUserNameArgs 
			{
				UserName = userName, 
				Password = passWord, 
				UserAgent = AppGlobal.SysServices.DeviceInfo,
				Version = Version
			};

			if (UseFcmPushToken)
			{
				loginArgs.FcmDeviceId = pushToken;
			}
			else
			{
				loginArgs.PushNotificationToken = pushToken;
			}

            using (var op = Log.OperationAt(Serilog.Events.LogEventLevel.Information, Serilog.Events.LogEventLevel.Warning).Begin("DoLogin {UserName} {UserAgent} {Version}", loginArgs.UserName, loginArgs.UserAgent, loginArgs.Version))
			{
				var result = RemoteFactory.Create<MobileService>().Login(loginArgs);

				if (result.Code != LoginResultCode.Success)
                    Log.Error("DoLogin failed with code={LoginResult}", result.Code);

                op.Complete();

				return result;
			}
		}

		/// <summary>
		/// Does nothing when no user is set. A non-empty stored password selects the username path,
		/// and otherwise the stored access token is used. SetUser replaces the user instead of
		/// calling InitializeUser, and the existing refresh token is carried over on both paths.
		/// </summary>
		public Task LoginUpdate()
		{
			return Task.Factory.StartNew (
				() => {
					var pushToken = AppGlobal.GetPushToken();
					var user = AppGlobal.User;
					if (user == null) return;

					if (!user.Password.IsEmpty())
					{
						var result = DoLogin(user.UserName, user.Password, AppGlobal.GetPushToken());
						if (result.Code == LoginResultCode.Success)
						{
							AppGlobal.SetUser(new UserInfo(result, user.Password, LoginType.UserName, user.RefreshToken));						
						}
					}
					else
					{
						var result = DoLoginWithAccessToken(user.AccessToken, AppGlobal.GetPushToken());
						if (result.Code == LoginResultCode.Success)
						{
							AppGlobal.SetUser(new UserInfo(result, user.AccessToken, LoginType.Sso, user.RefreshToken));						
						}						
					}
				}
			);
		}

		/// <summary>
		/// Appends employeeID to the current user's Pools unless it is the user's own ID or is
		/// already listed, and treats a null Pools as empty. For example, with Pools {4, 9} and ID
		/// 7, Pools becomes {4, 9, 7}, which is saved through SetUser.
		/// </summary>
		public void AddOrUpdatePools(int employeeID)
		{
			var u = AppGlobal.User;

			// If it's the current user then it's not a pool - bail
			if (employeeID == AppGlobal.User.EmployeeID) return;
			var pool = u.Pools ?? new int[0];

			// Check if it's a pool - if it is bail
			if (pool.Any(x => x == employeeID)) return;

			// The capacity is one more than the existing count, because exactly one ID is
			// appended.
			var newPool = new List<Int32>(pool.Length + 1);
			newPool.AddRange(pool);
			newPool.Add(employeeID);
			u.Pools = newPool.ToArray();

			AppGlobal.SetUser(u);
		}

		/// <summary>
		/// The timed scope is disposed when the task is returned, so it measures only the start of
		/// the call and not its completion. The stack trace shows which caller started the
		/// sign-out.
		/// </summary>
		public Task SignOut()
		{
            using (Log.BeginTimedOperation("Signing out"))
			{
				var stackTrace = new StackTrace();
                Log.Information(stackTrace.ToString(), "Stack trace for sign out");

				var service = RemoteFactory.Create<MobileService>();
				return service.SignOut();
			}
		}

		/// <summary>
		/// Returns the new access token, or null when the service returns no token. Only a non-null
		/// token updates the stored tokens in AppGlobal.
		/// </summary>
		public Task<String> RefreshToken(String refreshToken)
		{
			return Task.Factory.StartNew<string>(
				() => {

					var token = RemoteFactory.CreateNew<AuthenticationService>(Constants.Authentication_BASE_URL).TokenRefresh(refreshToken);
					if (token != null)
					{
						Console.WriteLine ("New Token received");

						AppGlobal.InitializeRefreshToken(token.AccessToken, token.RefreshToken);
					}

					return token != null ? token.AccessToken : null;
				}
			);
		}

		public Task<SSOFeatureFlagResult> FetchSSOFeatureFlag()
		{
			return Task<SSOFeatureFlagResult>.Factory.StartNew(
				() => {
					var result = RemoteFactory.CreateNew<SSOFeatureFlagService>().SSOFeatureFlag();

					return result;
				}
			);
		}

		public override TimeSpan SyncFrequency {
			get {
				return Constants.USER_SYNC_TIME;
			}
		}
		
		/// <summary>
		/// Returns false for the initial sync, so login data is pulled only on later syncs.
		/// </summary>
		public override bool CanSync (UserInfo user, bool initialSync)
		{
			return !initialSync;
		}

		/// <summary>
		/// Blocks the calling thread until LoginUpdate finishes. The callback is never invoked.
		/// </summary>
		public override void ProcessPull (Action<DataSyncEventArgs> callback)
		{
			LoginUpdate().Wait();
		}
	}
}
