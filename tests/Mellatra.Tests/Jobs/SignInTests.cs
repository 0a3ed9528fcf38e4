using System.IO;
using System.Linq;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi;
using Xunit;

namespace Mellatra.Tests.Jobs
{
	/// <summary>Sign in with user name and password and stay signed in, on the phone stand-in against the server stand-in.</summary>
	public class SignInTests
	{
		/// <summary>Points the app at the server the way the Login screen offers it: the logo opens the server address dialog.</summary>
		internal static void SetServer(Phone phone, EmployeesApiServer server)
		{
			phone.Do("tap login_image");
			// The third dialog choice takes a typed address.
			phone.Do("pick dialog 2");
			phone.Do("type dialog " + server.BaseUrl);
			phone.Do("button positive");
		}

		internal static string SignIn(Phone phone, string user, string password)
		{
			phone.Do("type login_username_et " + user);
			phone.Do("type login_password_et " + password);
			return phone.Do("tap login_btn");
		}

		/// <summary>A new phone, pointed at the server and signed in as that user: Home.</summary>
		internal static Phone SignedIn(EmployeesApiServer server, string user, string password)
		{
			// Each phone gets a new data folder, so no earlier sign-in carries over.
			var phone = new Phone(Directory.CreateTempSubdirectory("mellatra-phone-").FullName);
			SetServer(phone, server);
			Assert.StartsWith("== Home", SignIn(phone, user, password));
			return phone;
		}

		[Fact]
		public void NewUserSignsInReachesHomeAndStaysSignedIn()
		{
			// One data folder for two phone runs, to show the sign-in survives a restart.
			string data = Directory.CreateTempSubdirectory("mellatra-phone-").FullName;
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			{
				// tech's own work and that of the Night Crew pool (1009) tech is in
				int myWork;
				// The Home count is tech's (1001) and the pool's (1009): TR orders not yet
				// Completed or Cancelled, plus PM orders with no DateCompleted.
				lock (server.Store)
					myWork = server.Store.WorkOrdersTr.Count(w => (w.EmployeeAssignedID == 1001 || w.EmployeeAssignedID == 1009) && w.Status < WorkOrderStatus.Completed && w.Status != WorkOrderStatus.Cancelled)
						+ server.Store.WorkOrdersPm.Count(w => (w.EmployeeAssignedID == 1001 || w.EmployeeAssignedID == 1009) && w.DateCompleted == default);

				using (var phone = new Phone(data))
				{
					Assert.StartsWith("== Login", phone.Screen);
					SetServer(phone, server);
					string home = SignIn(phone, "demo\\tech", "tech123");

					Assert.StartsWith("== Home", home);
					Assert.Contains("screenTitle TextView \"Terry Tech\"", home);
					Assert.Contains("widget_summery TextView \"" + myWork + "\"", home);
				}

				// A second run on the same data opens Home without asking to sign in.
				using (var phone = new Phone(data))
					Assert.StartsWith("== Home", phone.Screen);
			}
		}

		[Fact]
		public void WrongPasswordInactiveAccountAndEmptyUserNameStayOnLoginWithTheirMessage()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = new Phone(Directory.CreateTempSubdirectory("mellatra-phone-").FullName))
			{
				SetServer(phone, server);

				string wrong = SignIn(phone, "demo\\tech", "nope");
				Assert.StartsWith("== Login", wrong);
				Assert.Contains("login_error_tv TextView \"Login failed. Check your user name and password.\"", wrong);

				string inactive = SignIn(phone, "demo\\gone", "gone123");
				Assert.StartsWith("== Login", inactive);
				Assert.Contains("login_error_tv TextView \"Your account is inactive.\"", inactive);

				// Leaves the user name blank.
				phone.Do("type login_username_et  ");
				string empty = phone.Do("tap login_btn");
				Assert.StartsWith("== Login", empty);
				Assert.Contains("login_error_tv TextView \"Login failed.", empty);
			}
		}
	}
}
