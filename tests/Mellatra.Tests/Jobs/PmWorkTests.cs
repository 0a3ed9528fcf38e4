/*
 * Covers preventive-maintenance work orders and equipment asset tags on the device, against an
 * in-process server, mostly as the technician and, for scanning, as the supervisor. Helpers open a
 * PM from My Work, open its header menu and fill the time pickers. Some changes reach the server
 * only once the app's sync has run, so tests poll with WaitForServer rather than read the store
 * right after a tap. Every store read takes lock(server.Store), and PMs, tasks and items are found
 * by fixed IDs from the seed.
 */
using System;
using System.Linq;
using System.Threading;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi;
using Xunit;
using static Mellatra.Tests.Jobs.SignInTests;

namespace Mellatra.Tests.Jobs
{
	/// <summary>Preventive-maintenance work orders and equipment asset tags, on the phone stand-in against the server stand-in.</summary>
	public class PmWorkTests
	{
		/// <summary>Home MY WORK → My PM Work Orders → the PM in that row of the list (0: 20002 fire pump, 1: 20001 AHU-1).</summary>
		private static string OpenMyPm(Phone phone, int row)
		{
			phone.Do("tap witget_icon_my_work");
			string list = phone.Do("tap My PM Work Orders");
			Assert.StartsWith("== TRListing", list);
			string detail = phone.Do("pick wo_List " + row);
			Assert.StartsWith("== PMDetail", detail);
			return detail;
		}

		private static string Menu(Phone phone, string item)
		{
			// headerButton opens the PM's menu, and its entries are tapped by their text.
			phone.Do("tap headerButton");
			return phone.Do("tap " + item);
		}

		/// <summary>Lets the app's sync run until the server holds what the condition asks for.</summary>
		private static void WaitForServer(Phone phone, EmployeesApiServer server, Func<bool> condition)
		{
			// Runs up to 50 rounds: each checks the condition under the store's lock, then sleeps
			// 200 ms and asks the device for its screen, so the device is prompted again every
			// round; about ten seconds of sleeping pass before the final check fails with its
			// message.
			for (int i = 0; i < 50; i++)
			{
				lock (server.Store)
					if (condition())
						return;
				Thread.Sleep(200);
				phone.Do("screen");
			}
			lock (server.Store)
				Assert.True(condition(), "the server never got it");
		}

		[Fact]
		public void ReviewPmDetailsReferencesHistoryAndAttachments()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				// Row 1 is the AHU-1 PM, with its description, equipment and one O&M manual
				// reference.
				string detail = OpenMyPm(phone, 1);
				Assert.Contains("wo_description TextView \"Replace filters, check belts and bearings\"", detail);
				Assert.Contains("txtName TextView \"AHU-1 Air Handler\"", detail);
				Assert.Contains("txtSerial TextView \"TR-88213\"", detail);
				Assert.Contains("[0] O&M manual", detail);

				// Tapping a reference opens its link in a VIEW intent.
				Assert.Contains("-- intent: android.intent.action.VIEW https://docs.example/ahu-1.pdf", phone.Do("tap description"));

				string history = Menu(phone, "History");
				Assert.StartsWith("== PMHistory", history);
				Assert.Contains("noHistory TextView \"No history\"", history);

				string attachments = Menu(phone, "Attachments");
				Assert.StartsWith("== PMAttachments", attachments);
				Assert.Contains("[0] ahu-1-nameplate.txt", attachments);
			}
		}

		/// <summary>On a task: Enter Time, the time picker scrolled to that many hours and minutes, Save, then Submit.</summary>
		private static string EnterTaskTime(Phone phone, int hours, int minutes, string expected)
		{
			phone.Do("tap EnterTimeButton");
			Assert.Contains("-- dialog: (TimePickerDialog)", phone.Do("tap EnteredText"));
			// The pickers are scrolled by the given counts, and the field then reads "<h>hr
			// <m>min", which the caller passes as expected.
			phone.Do("scroll hourList " + hours);
			phone.Do("scroll minList " + minutes);
			Assert.Contains("EnteredText EditText \"" + expected + "\"", phone.Do("tap saveBtn"));
			return phone.Do("tap SubmitButton");
		}

		[Fact]
		public void ChecklistLinesTaskTimesAndItemsGoToTheServerWithTheCompletedPm()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				// 20001 checks for missing values: every line, a time on each task, each item and gauge, before it completes
				OpenMyPm(phone, 1);
				Menu(phone, "Tasks");
				// The first task's first line is an unchecked checkbox; it is ticked, and 120 is
				// typed into the next line, which the store later shows as CheckingValue 1 on 7101
				// and ReadingValue "120" on 7102.
				Assert.Contains("[1] [ ] | Filters replaced", phone.Do("pick PMTasksList 0"));
				phone.Do("tap taskLineCheckbox");
				phone.Do("type taskLineEditText 120");
				phone.Do("back");
				// the first task's time in two entries, 2 hours 10 minutes then 20 minutes
				phone.Do("pick PMTasksList 0");
				// Entries add up: 2 h 10 min is 130 minutes, plus 20 makes the 150 asserted for
				// task 7001.
				EnterTaskTime(phone, 2, 10, "2hr 10min");
				phone.Do("pick PMTasksList 0");
				EnterTaskTime(phone, 0, 20, "0hr 20min");

				phone.Do("pick PMTasksList 1");
				phone.Do("tap taskLineCheckbox");
				// The second task's checklist button opens a dialog, and its option 1 is picked
				// before the time is entered.
				phone.Do("tap taskChecklistButton");
				phone.Do("pick dialog 1");
				EnterTaskTime(phone, 0, 45, "0hr 45min");
				phone.Do("back");

				Menu(phone, "Gauges");
				phone.Do("type gauge_value_text 14.5");
				// "done" commits the typed gauge value.
				phone.Do("done gauge_value_text");
				phone.Do("back");
				Menu(phone, "Items");
				// Passing the item ticks Pass on its row, and this is stored as State 1 on item
				// 7201.
				Assert.Contains("[0] [x] Pass | [ ] Fail | 1. Filter 24x24x2 (x4)", phone.Do("tap passBtn"));
				phone.Do("back");
				Menu(phone, "Complete");
				// Completion returns to the PM list at once; the server sees it only after sync,
				// hence the wait on 6001's DateCompleted.
				Assert.StartsWith("== TRListing", phone.Do("tap actionSubmitBtn"));

				WaitForServer(phone, server, () => server.Store.WorkOrdersPm.Single(x => x.ID == 6001).DateCompleted != null);
				lock (server.Store)
				{
					PmTask task = server.Store.PmTasks.Single(x => x.ID == 7001);
					Assert.Equal(150, task.TimeTaken);
					Assert.Equal(1, task.TaskLines.Single(x => x.ID == 7101).CheckingValue);
					Assert.Equal("120", task.TaskLines.Single(x => x.ID == 7102).ReadingValue);
					Assert.Equal(1, server.Store.PmScheduledItems.Single(x => x.ID == 7201).State);
				}
			}
		}

		[Fact]
		public void GaugeReadingIsSavedAndPastReadingsAreShown()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				OpenMyPm(phone, 1);
				string gauges = Menu(phone, "Gauges");
				Assert.StartsWith("== PMGauges", gauges);
				Assert.Contains("[0] Supply air temperature (C) | History", gauges);

				phone.Do("tap gauge_value_text");
				phone.Do("type gauge_value_text 14.5");
				// The value shows on the row once it is committed.
				Assert.Contains("[0] Supply air temperature (C) | 14.5 | History", phone.Do("done gauge_value_text"));

				string history = phone.Do("tap view_history_txt");
				Assert.StartsWith("== PMGaugeHistory", history);
				// The history lists the past 13.5 reading.
				Assert.Contains("[0] 13.5 C | 19990 | 10/10/2024", history);

				phone.Do("back");
				// Reopening Gauges from the menu still shows 14.5, so the reading was kept.
				Assert.Contains("[0] Supply air temperature (C) | 14.5 | History", Menu(phone, "Gauges"));
			}
		}

		[Fact]
		public void NoteGoesToTheServerACompletedPmLeavesMyPmsAndThePoolsPmIsAccepted()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				OpenMyPm(phone, 1);
				string notes = Menu(phone, "Notes");
				Assert.StartsWith("== PMActions", notes);
				phone.Do("type note_edittext Belt worn, order a new one");
				// Submitting a note opens the PM history, and the Notes event is checked in the
				// store with no wait.
				Assert.StartsWith("== PMHistory", phone.Do("tap actionSubmitBtn"));
				lock (server.Store)
					Assert.Contains(server.Store.Histories, h => h.WorkOrderID == 6001 && h.Event == WoHistoryEvent.Notes && h.Notes == "Belt worn, order a new one");

				OpenMyPmFromList(phone, 0);
				// The fire-pump PM needs its impairment timer started and then stopped, each
				// confirmed, before Complete is accepted, as the refusal test shows.
				phone.Do("tap btnImpairmentTimer");
				phone.Do("button positive");
				phone.Do("tap btnImpairmentTimer");
				phone.Do("button positive");
				Menu(phone, "Complete");
				phone.Do("type note_edittext Pump ran fine");
				string list = phone.Do("tap actionSubmitBtn");
				Assert.StartsWith("== TRListing", list);

				WaitForServer(phone, server, () => server.Store.WorkOrdersPm.Single(x => x.ID == 6002).DateCompleted != null);
				// After the sync, the list has two rows and 20002 is gone from it.
				string after = phone.Do("screen");
				Assert.Contains("wo_List ListView (2 rows)", after);
				Assert.DoesNotContain("20002", after);

				// 20005 is the Night Crew pool's, which tech is in: it offers Accept and Reject
				Assert.Contains("20005", phone.Do("pick wo_List 1"));
				string menu = phone.Do("tap headerButton");
				Assert.Contains("menu_item_text TextView \"Reject\"", menu);
				// Accept opens the actions form, and submitting it assigns 6005 on the server,
				// which the test checks by polling.
				Assert.StartsWith("== PMActions", phone.Do("tap Accept"));
				phone.Do("tap actionSubmitBtn");
				WaitForServer(phone, server, () => server.Store.WorkOrdersPm.Single(x => x.ID == 6005).EmployeeAssignedID == 1001);
			}
		}

		/// <summary>Back to My PM Work Orders, then the PM in that row.</summary>
		private static void OpenMyPmFromList(Phone phone, int row)
		{
			// Backs out at most six times until the PM list shows; if it never does, the pick is
			// still sent and the PMDetail assertion fails.
			for (int i = 0; i < 6 && !phone.Screen.StartsWith("== TRListing"); i++)
				phone.Do("back");
			Assert.StartsWith("== PMDetail", phone.Do("pick wo_List " + row));
		}

		[Fact]
		public void ImpairmentTimerStartsAndStopsOnTheServer()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				string detail = OpenMyPm(phone, 0);
				Assert.Contains("txtImpairmentDesc TextView \"Run fire pump 30 minutes\"", detail);
				Assert.Contains("btnImpairmentTimer Button \"Start\"", detail);

				// Starting asks for confirmation; after the positive button, the button reads Stop
				// and task 7003 is Started on the server.
				Assert.Contains("Are you sure you want to start the impairment timer?", phone.Do("tap btnImpairmentTimer"));
				Assert.Contains("btnImpairmentTimer Button \"Stop\"", phone.Do("button positive"));
				lock (server.Store)
					Assert.Equal(ImpairmentStatus.Started, server.Store.PmTasks.Single(x => x.ID == 7003).ImpairmentStatus);

				phone.Do("tap btnImpairmentTimer");
				string stopped = phone.Do("button positive");
				Assert.Contains("txtImpairmentDate TextView \"Completed on", stopped);
				// Once stopped, the timer shows its completion date and hides the button.
				Assert.Contains("btnImpairmentTimer Button \"Stop\" [hidden]", stopped);
				lock (server.Store)
					Assert.Equal(ImpairmentStatus.Completed, server.Store.PmTasks.Single(x => x.ID == 7003).ImpairmentStatus);
			}
		}

		[Fact]
		public void CompletionIsRefusedWhileTheImpairmentTimerIsNotRunOrChecklistValuesAreMissing()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				OpenMyPm(phone, 0);
				Menu(phone, "Complete");
				// Completing the fire-pump PM before its timer has run is refused, and the neutral
				// button returns to the form.
				Assert.Contains("\"The impairment timer has not been started.\"", phone.Do("tap actionSubmitBtn"));
				Assert.StartsWith("== PMActions", phone.Do("button neutral"));

				OpenMyPmFromList(phone, 1);
				Menu(phone, "Complete");
				// The AHU-1 PM still has unfilled tasks, so its completion is refused on the same
				// screen.
				string refused = phone.Do("tap actionSubmitBtn");
				Assert.StartsWith("== PMActions", refused);
				Assert.Contains("\"All tasks must be completed first.\"", refused);

				// One more screen is read before the test confirms that neither PM was completed
				// on the server.
				phone.Do("screen");
				lock (server.Store)
					Assert.All(server.Store.WorkOrdersPm.Where(x => x.ID == 6001 || x.ID == 6002), x => Assert.Null(x.DateCompleted));
			}
		}

		/// <summary>The create form's estimated time: its box, then the time picker scrolled to that many hours and quarter hours.</summary>
		private static string EnterEstimatedTime(Phone phone, int hours, int quarters)
		{
			// The path names the text box inside the compound time widget.
			Assert.Contains("-- dialog: (TimePickerDialog)", phone.Do("tap wo_create_time_DropBox/textBoxText"));
			phone.Do("scroll hourList " + hours);
			// Here the minute list moves in quarter hours: index 2 shows 30min, so (2, 2) gives 2
			// h 30 min, the 150 MinutesEstimated asserted below.
			phone.Do("scroll minList " + quarters);
			return phone.Do("tap saveBtn");
		}

		[Fact]
		public void OnDemandPmIsCreatedForTheChosenEquipment()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				Assert.StartsWith("== CreateList", phone.Do("tap witget_icon_create"));
				string form = phone.Do("tap Preventive Maintenance");
				Assert.StartsWith("== CreateOnDemandWo", form);
				Assert.Contains("wo_create_trade_DropBox ASpinner \"\" (item 0 of 5:  | Electrical | General | HVAC | Plumbing)", form);

				phone.Do("type textExitText Replace belt on AHU-1");
				phone.Do("type wo_create_instruction_textdropbox/textExitText Belt is frayed");
				// Counting the blank item 0, index 3 of the trade list is HVAC.
				phone.Do("pick wo_create_trade_DropBox 3");
				phone.Do("pick wo_create_property_DropBox 1");
				phone.Do("pick wo_create_building_DropBox 1");
				string chosen = phone.Do("pick wo_create_equipment_DropBox 1");
				Assert.Contains("wo_create_equipment_DropBox ASpinner \"AHU-1 Air Handler\"", chosen);
				// The chosen equipment's floor and suite show under it, and the dump prints the
				// newline as \n.
				Assert.Contains("wo_create_equipmentinfo TextView \"FLOOR: B1\\nSUITE: Mechanical Room", chosen);

				// the estimated time is required
				Assert.Contains("-- dialog: \"Error\" / \"Estimated time is required.", phone.Do("tap wo_create_create_textview"));
				phone.Do("button neutral");
				Assert.Contains("textBoxText TextView \"2hr 30min\"", EnterEstimatedTime(phone, 2, 2));

				string done = phone.Do("tap wo_create_create_textview");
				Assert.StartsWith("== CreateDone", done);
				Assert.Contains("txtTitle2 TextView \"Would you like to create another one?\"", done);
				lock (server.Store)
				{
					WorkOrderPm created = server.Store.WorkOrdersPm.Single(x => x.Title == "Replace belt on AHU-1");
					Assert.Equal(1101, created.EquipmentID);
					Assert.Equal(701, created.TradeID);
					Assert.Equal(150, created.MinutesEstimated);
					Assert.Equal("Belt is frayed", created.Instructions);
				}
				// No declines to create another and goes Home.
				Assert.StartsWith("== Home", phone.Do("tap btn_no"));
			}
		}

		[Fact]
		public void PmCreatedFromScannedEquipmentStartsAtItsLocation()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				phone.Do("tap witget_icon_asset_scan");
				// Scanning a known tag opens its equipment, and Create pre-fills the form's
				// building and equipment from it.
				phone.Do("scan AT-1002");
				string form = phone.Do("tap createBtn");
				Assert.StartsWith("== CreateOnDemandWo", form);
				Assert.Contains("wo_create_building_DropBox ASpinner \"Harbour Point Tower\"", form);
				Assert.Contains("wo_create_equipment_DropBox ASpinner \"Fire Pump FP-1\"", form);

				phone.Do("type textExitText Repack pump seal");
				// Index 4 is Plumbing, and one hour with zero quarters sets the estimate.
				phone.Do("pick wo_create_trade_DropBox 4");
				EnterEstimatedTime(phone, 1, 0);
				string done = phone.Do("tap wo_create_create_textview");
				Assert.Contains("btn_ok TextView \"OK\"", done);
				// Created from a scan, the done screen offers only OK, with No hidden.
				Assert.Contains("btn_no TextView \"No\" [hidden]", done);
				lock (server.Store)
					Assert.Equal(1102, server.Store.WorkOrdersPm.Single(x => x.Title == "Repack pump seal").EquipmentID);
			}
		}

		[Fact]
		public void ScannedEquipmentShowsItsWorkHistoryFilesGaugesAndAVirtualWorkOrderIsTakenByMe()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				Assert.StartsWith("== AssetScanActivity", phone.Do("tap witget_icon_asset_scan"));
				string equipment = phone.Do("scan AT-1001");
				Assert.StartsWith("== EquipmentDetailActivity", equipment);
				Assert.Contains("equip_name TextView \"AHU-1 Air Handler\"", equipment);
				// The equipment's work list holds an existing work order, 20001, in row 0 and a
				// schedule with no work order yet in row 1.
				Assert.Contains("[0] 2 | Quarterly AHU-1 service | 20001", equipment);
				Assert.Contains("[1] 2 | Annual AHU-1 coil cleaning | Annually", equipment);

				string details = phone.Do("tap page2_button");
				Assert.Contains("serialTv TextView \"TR-88213\"", details);
				Assert.Contains("assetCodeTv TextView \"AT-1001\"", details);
				// History, attachments and gauge readings each open from the details page and are
				// left with back.
				Assert.Contains("[0] 2 | Quarterly AHU-1 service | 19990 | Quarterly", phone.Do("tap historySelection"));
				phone.Do("back");
				Assert.Contains("[0] ahu-1-nameplate.txt", phone.Do("tap attachmentSelection"));
				phone.Do("back");
				Assert.Contains("[0] 13.5 C | 19990 | 10/10/2024", phone.Do("tap gaugeReadingSelection"));
				phone.Do("back");
				phone.Do("tap page1_button");

				// Picking the schedule row offers to assign it to the signed-in user.
				Assert.Contains("Do you want to assign it to yourself?", phone.Do("pick equipWoListView 1"));
				string taken = phone.Do("button positive");

				WorkOrderPm created;
				lock (server.Store)
				{
					// Accepting removes schedule 1301 and adds a PM for equipment 1101 with the
					// schedule's title, assigned to 1002.
					Assert.DoesNotContain(server.Store.EquipmentSchedules, x => x.ID == 1301);
					created = server.Store.WorkOrdersPm.Single(x => x.EquipmentID == 1101 && x.Title == "Annual AHU-1 coil cleaning");
					Assert.Equal(1002, created.EmployeeAssignedID);
				}
				// The row now shows the new work order's DisplayID.
				Assert.Contains("Annual AHU-1 coil cleaning | " + created.DisplayID, taken);

				// a work order dispatched to me opens its PM details
				string pm = phone.Do("pick equipWoListView 0");
				// The new work order sits in row 0 and opens as PM detail with its DisplayID.
				Assert.StartsWith("== PMDetail", pm);
				Assert.Contains("wo_schedule_date TextView \"" + created.DisplayID + " | Due", pm);
			}
		}

		[Fact]
		public void UnknownTagIsRegisteredToTheChosenEquipment()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				phone.Do("tap witget_icon_asset_scan");
				// An unknown tag opens the assign screen with Assign disabled until equipment is
				// chosen.
				string assign = phone.Do("scan AT-9999");
				Assert.StartsWith("== AssignEquipmentActivity", assign);
				Assert.Contains("screenTitle TextView \"Asset Code AT-9999\"", assign);
				Assert.Contains("btn_assign Button \"Assign Asset Code\" [disabled]", assign);

				string found = phone.Do("tap btn_get_list");
				Assert.Contains("[1] Domestic Water Heater WH-2", found);
				// Row 1 of the fetched list is the water heater, equipment 1104, which then
				// carries the tag.
				phone.Do("pick list_view_equip 1");
				string done = phone.Do("tap btn_assign");
				Assert.Contains("-- dialog: \"The asset code was assigned.\"", done);
				lock (server.Store)
					Assert.Equal("AT-9999", server.Store.Equipment.Single(x => x.ID == 1104).AssetCode);

				// Confirming the dialog returns to scanning.
				Assert.StartsWith("== AssetScanActivity", phone.Do("button positive"));
			}
		}
	}
}
