/*
 * Checks that a work-order history saved while offline is stored under a negative local ID and
 * reaches the server on the next push. While offline, a Close event is refused as invalid, but a
 * Started event for work order 5003 is accepted and kept locally. Once back online, ForcePush
 * sends it, the server's work order turns InProgress, and no negative IDs remain locally.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Mellatra.Core;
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
		public async Task OfflineHistoryIsKeptLocallyAndPushedByTheNextSyncRun()
		{
			core.Platform.Online = false;
			// The finally block restores Online, because the fixture is shared and an offline
			// state would leak into other tests.
			try
			{
				var close = await Data.WoHistories.Save(new WoHistory { WorkOrderID = 5003, EmployeeID = core.Login.EmployeeID, Event = WoHistoryEvent.Close });
				Assert.False(close.IsValid);

				var start = await Data.WoHistories.Save(new WoHistory { WorkOrderID = 5003, EmployeeID = core.Login.EmployeeID, Event = WoHistoryEvent.Started });
				Assert.True(start.IsValid);
				Assert.Contains(await Data.WoHistories.GetByWorkOrder(5003), h => h.ID < 0 && h.Event == WoHistoryEvent.Started);
			}
			finally
			{
				core.Platform.Online = true;
			}

			AppGlobal.DataSyncService.ForcePush();

			lock (core.Server.Store)
				Assert.Equal(WorkOrderStatus.InProgress, core.Server.Store.WorkOrdersTr.Single(w => w.ID == 5003).Status);
			Assert.DoesNotContain(await Data.WoHistories.GetByWorkOrder(5003), h => h.ID < 0);
		}
	}
}
