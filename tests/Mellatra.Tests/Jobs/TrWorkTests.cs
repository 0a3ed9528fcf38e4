/*
 * Runs technicians' and supervisors' day-to-day TR work through the app by sending text commands
 * to a Phone and reading back the dumped screen. Each test starts its own server and signs in,
 * then computes the counts it expects straight from the server's store, so the asserts follow the
 * seed data instead of fixed numbers. Row turns a printed list into the index of the row holding a
 * given text, so a work order is opened by its number, not by its position. After acting through
 * the UI, each test reads the store again under its lock to check that the status, assignee and
 * history entries were saved.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi;
using Mellatra.Stubs.EmployeesApi.Data;
using Xunit;
using static Mellatra.Tests.Jobs.SignInTests;

namespace Mellatra.Tests.Jobs
{
	/// <summary>Work lists, TR queues and search, and a tenant request's detail, history, actions, dispatch and close.</summary>
	public class TrWorkTests
	{
		/// <summary>The list row (of the printed lists) whose text holds the given text.</summary>
		private static int Row(string screen, string text)
		{
			// Matches lines such as "  [3] ... | 10001 | ..." in multiline mode. Group 1 is the
			// index and group 2 the rest of the line, so the example gives 3. The first matching
			// row wins, and First throws if no row holds the text, which fails the test at that
			// point.
			Match row = Regex.Matches(screen, @"^\s*\[(\d+)\] (.*)$", RegexOptions.Multiline).First(m => m.Groups[2].Value.Contains(text));
			return int.Parse(row.Groups[1].Value);
		}

		/// <summary>Tech's first TR (10001, assigned) opened from My Work.</summary>
		private static string OpenMyTr(Phone phone, string displayID)
		{
			// Despite its summary, this opens whichever TR in My Tenant Requests shows displayID,
			// not just the first one.
			phone.Do("tap witget_icon_my_work");
			string list = phone.Do("tap My Tenant Requests");
			return phone.Do("pick wo_List " + Row(list, displayID));
		}

		private static string Action(Phone phone, string action)
		{
			// Work order actions such as Accept, Start, Complete and Close sit behind the header
			// menu, so the menu is opened before the item is tapped.
			phone.Do("tap headerButton");
			return phone.Do("tap " + action);
		}

		[Fact]
		public void MyWorkShowsCountsPerListAndOpensAWorkOrder()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				int trs, pms;
				lock (server.Store)
				{
					// My Work counts the technician's own work plus that of pool 1009. TRs count
					// while Store.IsOpen says so; PMs count until they have a completion date.
					trs = server.Store.WorkOrdersTr.Count(w => (w.EmployeeAssignedID == 1001 || w.EmployeeAssignedID == 1009) && Store.IsOpen(w.Status));
					pms = server.Store.WorkOrdersPm.Count(w => (w.EmployeeAssignedID == 1001 || w.EmployeeAssignedID == 1009) && w.DateCompleted == null);
				}

				string overview = phone.Do("tap witget_icon_my_work");
				Assert.StartsWith("== Overview", overview);
				// The expected text includes the newline and the six-space indent that the dump
				// puts between a label and its count. A change in the dump's indentation breaks
				// this match.
				Assert.Contains("textView1 TextView \"My Tenant Requests\"\n      textView2 TextView \"" + trs + "\"", overview);
				Assert.Contains("textView1 TextView \"My PM Work Orders\"\n      textView2 TextView \"" + pms + "\"", overview);

				string list = phone.Do("tap My Tenant Requests");
				Assert.StartsWith("== TRListing", list);
				Assert.Contains("wo_List ListView (" + trs + " rows)", list);

				string detail = phone.Do("pick wo_List " + Row(list, "10001"));
				Assert.StartsWith("== WoDetailActivity", detail);
				Assert.Contains("wo_schedule_date TextView \"10001 | Due", detail);
				Assert.Contains("instructionsTextView TextView \"Kitchen sink leaking under the counter\"", detail);
			}
		}

		[Fact]
		public void SupervisorSeesQueueCountsListsAndOpensAQueuedWorkOrder()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				int open, completed;
				lock (server.Store)
				{
					// The property ID is read from the enriched form of each TR, and only
					// properties 1 and 2 are counted. Open and Completed are counted separately,
					// as the two overview rows show them.
					var mine = server.Store.WorkOrdersTr.Select(server.Store.Enrich).Where(w => w.PropertyID == 1 || w.PropertyID == 2).ToList();
					open = mine.Count(w => Store.IsOpen(w.Status));
					completed = mine.Count(w => w.Status == WorkOrderStatus.Completed);
				}

				phone.Do("tap witget_icon_overview");
				string overview = phone.Do("tap Tenant Requests");
				Assert.StartsWith("== Overview", overview);
				Assert.Contains("screenTitle TextView \"TENANT REQUESTS\"", overview);
				Assert.Contains("textView1 TextView \"Open\"\n      textView2 TextView \"" + open + "\"", overview);
				Assert.Contains("textView1 TextView \"Completed\"\n      textView2 TextView \"" + completed + "\"", overview);

				string queue = phone.Do("tap Open");
				Assert.StartsWith("== TRListing", queue);
				Assert.Contains("wo_List ListView (" + open + " rows)", queue);

				// TR 10009 is chosen by its number. It carries an assignee and two custom fields,
				// the first being an access code.
				string detail = phone.Do("pick wo_List " + Row(queue, "10009"));
				Assert.StartsWith("== WoDetailActivity", detail);
				Assert.Contains("assignToCurrentValue TextView \"Paula Plumber\"", detail);
				Assert.Contains("customFieldList ListView (2 rows)\n        [0] Access code | 4411", detail);
			}
		}

		[Fact]
		public void SearchFindsAWorkOrderByNumberSaysWhenNotFoundAndListsCriteriaMatches()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				phone.Do("tap witget_icon_search");
				// Row 0 of the search menu opens the work order search form.
				Assert.StartsWith("== WorkOrderSearch", phone.Do("pick search_listView 0"));

				phone.Do("type search_criteria_workordernum 99999");
				string missing = phone.Do("tap search_criteria_id_search");
				// An unknown number gives a dialog and no navigation. The neutral button dismisses
				// it so the same form can be searched again.
				Assert.Contains("-- dialog: \"Work order '99999' was not found.\"", missing);
				phone.Do("button neutral");

				phone.Do("type search_criteria_workordernum 10003");
				string found = phone.Do("tap search_criteria_id_search");
				Assert.StartsWith("== WoDetailActivity", found);
				Assert.Contains("instructionsTextView TextView \"No heat in suite 410\"", found);

				phone.Do("back");
				phone.Do("tap search_criteria_clear");
				// The request-type field takes partial text. "plumb" is expected to match request
				// type 601, and the results to hold only its open TRs.
				phone.Do("type search_criteria_request_type plumb");
				string results = phone.Do("tap search_criteria_search");
				int plumbing;
				lock (server.Store)
					plumbing = server.Store.WorkOrdersTr.Count(w => w.RequestTypeID == 601 && Store.IsOpen(w.Status));
				Assert.StartsWith("== TRListing", results);
				Assert.Contains("screenTitle TextView \"Search Results\"", results);
				Assert.Contains("wo_List ListView (" + plumbing + " rows)", results);
			}
		}

		[Fact]
		public void WorkOrderDetailShowsTenantContactAssigneeAndHistory()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				string detail = OpenMyTr(phone, "10001");
				Assert.Contains("statusCurrentValue TextView \"Assigned\"", detail);
				Assert.Contains("tenantCurrentValue TextView \"Blue Fin Cafe\"", detail);
				Assert.Contains("contactCurrentValue TextView \"Ana Cruz\"", detail);
				// When the assignee is the signed-in employee, the detail shows "You" instead of
				// the name.
				Assert.Contains("assignToCurrentValue TextView \"You\"", detail);

				string history = Action(phone, "History");
				Assert.StartsWith("== WoDetailHistoryActivity", history);
				// History is listed newest first: the 9:05 dispatch is row 0, above the 9:00
				// creation.
				Assert.Contains("trdetail_childlist ListView (2 rows)", history);
				Assert.Contains("[0] Dispatched | Terry Tech | 01/06/2025 9:05 AM | Please attend this morning", history);
				Assert.Contains("[1] Created | Sam Super | 01/06/2025 9:00 AM | Created from tenant call", history);
			}
		}

		[Fact]
		public void AcceptThenStartAreSavedShownInHistoryAndStartEndsTheActions()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				OpenMyTr(phone, "10001");
				// Each action opens the action screen, and saving it lands on the history screen
				// with the new event at row 0.
				Assert.StartsWith("== WoDetailActionActivity", Action(phone, "Accept"));
				phone.Do("type notesText On my way");
				string history = phone.Do("tap saveBtn");
				Assert.StartsWith("== WoDetailHistoryActivity", history);
				Assert.Contains("[0] Accepted | Terry Tech |", history);

				Assert.StartsWith("== WoDetailActionActivity", Action(phone, "Start"));
				history = phone.Do("tap saveBtn");
				Assert.Contains("[0] Started | Terry Tech |", history);

				// Once the work is started, the menu no longer offers Accept, and Complete is not
				// offered either.
				string menu = phone.Do("tap headerButton");
				Assert.DoesNotContain("menu_item_text TextView \"Accept\"", menu);
				Assert.DoesNotContain("menu_item_text TextView \"Complete\"", menu);

				lock (server.Store)
				{
					Assert.Equal(WorkOrderStatus.InProgress, server.Store.WorkOrdersTr.Single(w => w.ID == 5001).Status);
					// The notes typed on the Accept screen are stored on that history event.
					Assert.Contains(server.Store.Histories, h => h.WorkOrderID == 5001 && h.Event == WoHistoryEvent.Accepted && h.Notes == "On my way");
				}
			}
		}

		[Fact]
		public void SupervisorAssignsAndDispatchesAWorkOrderToAnotherEmployee()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				phone.Do("tap witget_icon_overview");
				phone.Do("tap Tenant Requests");
				string queue = phone.Do("tap Open");
				phone.Do("pick wo_List " + Row(queue, "10006"));

				string action = Action(phone, "Assign/Dispatch");
				Assert.StartsWith("== WoDetailActionActivity", action);
				Assert.Contains("assigneeText TextView \"Paula Plumber\"", action);
				string assignees = phone.Do("tap assigneeLayout");
				Assert.Contains("-- dialog: (AssigneeView)", assignees);
				// The assignee dialog lists employees; the row holding Terry Tech is picked, and
				// the action screen then shows him.
				string picked = phone.Do("pick tabView " + Row(assignees, "Terry Tech"));
				Assert.Contains("assigneeText TextView \"Terry Tech\"", picked);
				phone.Do("type notesText Please check today");
				// offline the assignment is refused and the instructions stay for the next try
				phone.Do("network off");
				Assert.Contains("\"You must be online to assign a work order.\"", phone.Do("tap saveBtn"));
				phone.Do("button neutral");
				Assert.Contains("notesText EditText \"Please check today\"", phone.Do("network on"));
				queue = phone.Do("tap saveBtn");
				Assert.StartsWith("== TRListing", queue);

				string detail = phone.Do("pick wo_List " + Row(queue, "10006"));
				Assert.Contains("assignToCurrentValue TextView \"Terry Tech\"", detail);
				lock (server.Store)
				{
					// The assignee is now employee 1001, and the dispatch history entry records
					// both that employee and the notes.
					Assert.Equal(1001, server.Store.WorkOrdersTr.Single(w => w.ID == 5006).EmployeeAssignedID);
					Assert.Contains(server.Store.Histories, h => h.WorkOrderID == 5006 && h.Event == WoHistoryEvent.Dispatched && h.EmployeeID == 1001 && h.Notes == "Please check today");
				}
			}
		}

		[Fact]
		public void PushedWorkOrderComesInAtTheNextSyncTickAndItsNotificationsOpenIt()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				// the token the phone handed the app on its first start went to the server with the sign-in
				lock (server.Store)
					Assert.False(string.IsNullOrEmpty(server.Store.EmployeeOf(1001).Account.FcmDeviceId));
				// the supervisor dispatches TR 10006 to the technician through the app's own client
				System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
				var supervisor = new WorkOrderTrService { RootUrl = server.BaseUrl + "/employeeapi/v1", UserName = "demo\\super", Password = "super123" };
				// The client call is awaited by blocking on Result. The dispatch must succeed on
				// the server before the push is simulated.
				Assert.True(supervisor.AssignAndDispatch(new DispatchArgs { WorkOrderID = 5006, EmployeeID = 1001 }).Result.Success);

				// The push itself becomes notification #1. The work order's own notification,
				// numbered 5006, comes only after the sync pulls the TR.
				Assert.Contains("-- notification #1: Push message: id=5006 type=Tr", phone.Do("push id=5006 type=Tr"));
				// the push makes the next 30 s sync tick pull the TRs, which are otherwise due every 90 s
				string synced = phone.Screen;
				// Polls at most 25 times every 2 seconds, about 50 seconds in all, which covers
				// one 30-second tick. The loop ends early once the notification appears.
				for (int i = 0; i < 25 && !synced.Contains("-- notification #5006: New work order 10006"); i++)
				{
					Thread.Sleep(2000);
					synced = phone.Do("screen");
				}
				Assert.Contains("-- notification #5006: New work order 10006", synced);

				// The push notification and the sync notification both open the detail of 10006;
				// back returns from the first before the second is tapped.
				string pushed = phone.Do("notification 1");
				Assert.StartsWith("== WoDetailActivity", pushed);
				Assert.Contains("wo_schedule_date TextView \"10006 | Due", pushed);
				phone.Do("back");
				Assert.Contains("wo_schedule_date TextView \"10006 | Due", phone.Do("notification 5006"));
			}
		}

		[Fact]
		public void CompletingWithTheCloseBoxClosesTheWorkOrderAndItLeavesMyList()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				OpenMyTr(phone, "10001");
				string complete = Action(phone, "Complete");
				// The work order has no services, so Complete first asks about that. Option 0
				// leads on to the completion form.
				Assert.Contains("-- dialog: \"No Services Added\"", complete);
				string serviced = phone.Do("pick dialog 0");
				Assert.Contains("closeWoCheckbox CheckBox \"Close Work Order (#10001)\"", serviced);
				// Ticking the close box makes the save complete and close the work order in one
				// go. It then drops out of My Tenant Requests.
				phone.Do("tap closeWoCheckbox");
				phone.Do("type notesText Washer replaced");
				string list = phone.Do("tap saveBtn");

				Assert.StartsWith("== TRListing", list);
				Assert.DoesNotContain("| 10001 |", list);
				lock (server.Store)
				{
					Assert.Equal(WorkOrderStatus.Closed, server.Store.WorkOrdersTr.Single(w => w.ID == 5001).Status);
					// The store holds a Completed and a Closed history entry. It also holds a
					// non-billable service line, which this flow must have created because the
					// work order had none.
					Assert.Contains(server.Store.Histories, h => h.WorkOrderID == 5001 && h.Event == WoHistoryEvent.Completed && h.Notes == "Washer replaced");
					Assert.Contains(server.Store.Histories, h => h.WorkOrderID == 5001 && h.Event == WoHistoryEvent.Closed);
					Assert.Contains(server.Store.WorkOrderServices, s => s.WorkOrderID == 5001 && !s.IsBillable);
				}
			}
		}

		[Fact]
		public void SupervisorClosesACompletedWorkOrderFromTheCloseScreen()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				phone.Do("tap witget_icon_overview");
				phone.Do("tap Tenant Requests");
				// Only the Completed queue holds 10010, so the Close action is reached from there.
				string queue = phone.Do("tap Completed");
				phone.Do("pick wo_List " + Row(queue, "10010"));

				string close = Action(phone, "Close");
				Assert.StartsWith("== WoDetailCloseActivity", close);
				Assert.Contains("-- actionsheet: \"No Services Added\"", close);
				string totals = phone.Do("pick dialog 0");
				// With no services the totals are all zero. Submit then closes the work order
				// without any service lines.
				Assert.Contains("TextView \"Total time taken: 0 hr 0 min\\nBillable: $0.00\\nNon-billable: $0.00\"", totals);
				queue = phone.Do("tap Submit");

				Assert.StartsWith("== TRListing", queue);
				Assert.DoesNotContain("| 10010 |", queue);
				lock (server.Store)
				{
					Assert.Equal(WorkOrderStatus.Closed, server.Store.WorkOrdersTr.Single(w => w.ID == 5010).Status);
					// The Closed history entry records 1002 as the updating employee.
					Assert.Contains(server.Store.Histories, h => h.WorkOrderID == 5010 && h.Event == WoHistoryEvent.Closed && h.EmployeeUpdatedID == 1002);
				}
			}
		}
	}
}
