using System.Linq;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi;
using Xunit;

namespace Mellatra.Tests.Server
{
	/// <summary>The app's own v1 client (006) against the server stand-in on a free 127.0.0.1 port.</summary>
	public class EmployeesApiClientTests
	{
		static EmployeesApiClientTests()
		{
			// The app's locale service sets this at start; the client sends it as Accept-Language.
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
		}

		private static T Service<T>(EmployeesApiServer server, string user = "demo\\tech", string password = "tech123")
			where T : AbstractService, new()
		{
			return new T { RootUrl = server.BaseUrl + "/employeeapi/v1", UserName = user, Password = password };
		}

		[Fact]
		public void SignInChecksThePasswordAndTheAccount()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			{
				var mobile = Service<MobileService>(server, null, null);
				MobileLoginResult good = mobile.Login(new MobileLoginWithUserNameArgs { Domain = "demo", UserName = "tech", Password = "tech123" });
				MobileLoginResult wrong = mobile.Login(new MobileLoginWithUserNameArgs { Domain = "demo", UserName = "tech", Password = "nope" });
				MobileLoginResult gone = mobile.Login(new MobileLoginWithUserNameArgs { Domain = "demo", UserName = "gone", Password = "gone123" });

				Assert.Equal(LoginResultCode.Success, good.Code);
				Assert.True(good.EmployeeID > 0);
				Assert.Equal(LoginResultCode.FAILED, wrong.Code);
				Assert.Equal(LoginResultCode.INACTIVE_ACCOUNT, gone.Code);
			}
		}

		[Fact]
		public void SecondSyncReturnsOnlyWhatAHistoryEventChanged()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			{
				var workOrders = Service<WorkOrderTrService>(server);
				DataSyncResult<WorkOrderTr> first = workOrders.Sync(null);
				Assert.NotEmpty(first.Creates);
				Assert.Empty(workOrders.Sync(first.Hash).Creates.Concat(workOrders.Sync(first.Hash).Updates));

				WorkOrderTr wo = first.Creates.First(w => w.Status != WorkOrderStatus.InProgress);
				SaveResult saved = Service<WoHistoryService>(server).Save(new WoHistory { WorkOrderID = wo.ID, EmployeeID = wo.EmployeeAssignedID, Event = WoHistoryEvent.Start, Date = System.DateTime.Now }).Result;
				Assert.True(saved.Success);

				DataSyncResult<WorkOrderTr> second = workOrders.Sync(first.Hash);
				Assert.Equal(WorkOrderStatus.InProgress, Assert.Single(second.Updates, w => w.ID == wo.ID).Status);
			}
		}
	}
}
