using System;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Mellatra.Core;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Xunit;

namespace Mellatra.Tests.Core
{
	[Collection("Core")]
	public class CoreStartupTests
	{
		private readonly CoreFixture core;

		public CoreStartupTests(CoreFixture core)
		{
			this.core = core;
		}

		[Fact]
		public async Task SignInSyncsTheUsersWorkOrdersIntoTheDatabaseAndKeepsTheirHistory()
		{
			MobileLoginResult login = await Data.Users.Login("demo\\tech", "tech123");
			Assert.Equal(LoginResultCode.Success, login.Code);
			await Data.InitialDataSync(e => { });

			var workOrders = Mvx.Resolve<IWoTrRepository>();
			Assert.Same(Data.TrWorkOrders, workOrders);
			WorkOrderTr wo = await workOrders.GetByID(5001);
			Assert.Equal(login.EmployeeID, wo.EmployeeAssignedID);

			var result = await Mvx.Resolve<IWoHistoryRepository>().Save(new WoHistory
			{
				WorkOrderID = wo.ID, EmployeeID = login.EmployeeID, Event = WoHistoryEvent.Progress, Notes = "Checked the valve", Date = DateTime.Now
			});
			Assert.True(result.IsValid);

			var history = await Data.WoHistories.GetByWorkOrder(wo.ID);
			Assert.Contains(history, h => h.Notes == "Checked the valve");
		}
	}
}
