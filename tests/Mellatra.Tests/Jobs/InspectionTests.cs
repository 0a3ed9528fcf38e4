/*
 * Runs the supervisor through property inspections on the device, against an in-process server. It
 * covers the list of open inspections, their detail and history, rating tasks one at a time or a
 * whole section at once, logging time, completing, raising a corrective work order from a finding,
 * and creating an inspection on demand. Each test gets its own server and device and walks the
 * screens with commands whose replies are the printed screens. It then reads server.Store under
 * its lock to check what the device sent; OpenMyInspections is the shared way into the list.
 */
using System.Linq;
using Mellatra.Model.Inspections;
using Mellatra.Stubs.EmployeesApi;
using Xunit;

namespace Mellatra.Tests.Jobs
{
	/// <summary>Property inspections, on the phone stand-in against the server stand-in, as demo\super.</summary>
	public class InspectionTests
	{
		private static Phone SignedIn(EmployeesApiServer server) => SignInTests.SignedIn(server, "demo\\super", "super123");

		/// <summary>Home MY WORK → Overview → My Property Inspections.</summary>
		private static string OpenMyInspections(Phone phone)
		{
			// My Work lists My Property Inspections, and tapping that row's text opens the list.
			Assert.Contains("textView1 TextView \"My Property Inspections\"", phone.Do("tap witget_icon_my_work"));
			return phone.Do("tap My Property Inspections");
		}

		[Fact]
		public void ListMyInspectionsOpenOneAndSeeItsHistory()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server))
			{
				int open;
				lock (server.Store)
					open = server.Store.Inspections.Count(x => x.EmployeeAssignedId == 1002 && x.Status != InspectionStatus.Cancelled && x.Status < InspectionStatus.Completed);

				string list = OpenMyInspections(phone);
				Assert.StartsWith("== MyWorksIssuedList", list);
				Assert.Contains("inspectionWOList MvxListView (" + open + " rows)", list);
				Assert.Contains("[0] Monthly Common Area Inspection | Harbour Point | Harbour Point Tower", list);
				Assert.Contains("[1] Roof Inspection | Maple Plaza", list);

				string detail = phone.Do("pick inspectionWOList 0");
				Assert.StartsWith("== MyWorksInspectionDetail", detail);
				Assert.Contains("TemplateName TextView \"Monthly Common Area Inspection\"", detail);
				Assert.Contains("pi_detail_inspection_notes_value TextView \"Check before the open house\"", detail);
				// 0/4 counts rated tasks against all tasks: two sections of two tasks each, as the
				// section list in the next test shows.
				Assert.Contains("pi_detail_tasks_completed_value TextView \"0/4\"", detail);
				Assert.Contains("pi_detail_button Button \"Start\"", detail);

				Assert.Contains("[3] History | 2", phone.Do("tap actionbar_item"));
				// MenuList index 3 is the History entry the menu just listed with its two events.
				string history = phone.Do("pick MenuList 3");
				Assert.StartsWith("== MyWorksInspectionHistoryList", history);
				Assert.Contains("history_list MvxListView (2 rows)", history);
				Assert.Contains("[0] Assigned |", history);
				Assert.Contains("[1] Open |", history);
			}
		}

		[Fact]
		public void RateATaskWithNotesAndPhotoAndApplyOneRatingToASection()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server))
			{
				OpenMyInspections(phone);
				phone.Do("pick inspectionWOList 0");
				string sections = phone.Do("tap pi_detail_button");
				Assert.StartsWith("== MyWorksInspectionSectionList", sections);
				// Each section row ends with how many of its tasks are rated, and both sections
				// start at 0.
				Assert.Contains("[0] 1. Lobby | 2 tasks | Completed | 0", sections);
				Assert.Contains("[1] 2. Life safety | 2 tasks | Completed | 0", sections);

				Assert.Contains("[0] 1.1 Floors clean and dry", phone.Do("pick section_list 0"));
				string detail = phone.Do("pick TRListView 0");
				Assert.StartsWith("== MyWorksInspectionTaskDetail", detail);
				// The dump prints the rating view's children on indented lines joined by \n, and
				// the rating text stays empty until a button is tapped.
				Assert.Contains("ratingContainer RatingView\n  - Button \"Pass\"\n  - Button \"Fail\"\n  - Button \"N/A\"\nrating TextView \"\"", detail);
				// a task with no work order (NULL in the phone's database) lets a passing rating be marked for correction
				Assert.Contains("rating TextView \"Pass\"\ncheckBox1 CheckBox \"Requires correction\" [unchecked]\n", phone.Do("tap Pass"));
				phone.Do("type notes Mopped by the door");
				// The attachment button raises IMAGE_CAPTURE, and "camera ok" then returns a photo
				// to the app.
				Assert.Contains("-- intent: android.media.action.IMAGE_CAPTURE", phone.Do("tap new_attachment_button"));
				phone.Do("camera ok");
				// Submitting returns to the task list with Pass in the row's last column.
				Assert.Contains("[0] 1.1 Floors clean and dry | Pass | Fail | N/A | Pass", phone.Do("tap button_submit"));
				lock (server.Store)
				{
					var task = server.Store.InspectionTaskOf(1911);
					// Pass is stored as ScaleId 1, and RequiresCorrection stays false because the
					// checkbox was never ticked.
					Assert.Equal(1, task.ScaleId);
					Assert.Equal("Mopped by the door", task.Notes);
					Assert.False(task.RequiresCorrection);
					Assert.Single(task.Attachments);
				}

				phone.Do("back");
				// Back returns to the section list, and the second section opens its task list.
				Assert.StartsWith("== MyWorksInspectionTaskList", phone.Do("pick section_list 1"));
				Assert.StartsWith("== MyWorksInspectionTaskApplyAll", phone.Do("tap apply_all_button"));
				phone.Do("tap Pass");
				// Apply-all gives the chosen Pass to both tasks of the section, so both 2.x rows
				// show it.
				string tasks = phone.Do("tap ApplyButton");
				Assert.StartsWith("== MyWorksInspectionTaskList", tasks);
				Assert.Contains("2.1 Exit signs lit | Pass | Fail | N/A | Pass", tasks);
				Assert.Contains("2.2 Extinguishers tagged | Pass | Fail | N/A | Pass", tasks);

				string after = phone.Do("back");
				// The counts now read 1 for the Lobby, from the single rated task, and 2 for Life
				// safety, from apply-all.
				Assert.Contains("[0] 1. Lobby | 2 tasks | Completed | 1", after);
				Assert.Contains("[1] 2. Life safety | 2 tasks | Completed | 2", after);
			}
		}

		[Fact]
		public void LogTimeThenCompleteAndTheInspectionLeavesMyList()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server))
			{
				OpenMyInspections(phone);
				Assert.Contains("TemplateName TextView \"Roof Inspection\"", phone.Do("pick inspectionWOList 1"));
				phone.Do("tap actionbar_item");
				// MenuList index 7 opens the time-taken form.
				Assert.Contains("actionbar_title TextView \"TIME TAKEN\"", phone.Do("pick MenuList 7"));
				phone.Do("type time_taken_et 30");
				phone.Do("type note_edittext Checked the drains");
				// Submitting logs a Comment event with 30 minutes and the note, and the device
				// shows it in the history list.
				string history = phone.Do("tap actionSubmitBtn");
				Assert.StartsWith("== MyWorksInspectionHistoryList", history);
				Assert.Contains("[0] Comment | ", history);
				Assert.Contains("| Time Taken | 30 min | Checked the drains", history);

				phone.Do("tap actionbar_item");
				// Index 4 opens the sections, and Good is then applied to every task of the first
				// section; two backs reach the detail, which reads 2/2.
				phone.Do("pick MenuList 4");
				phone.Do("pick section_list 0");
				phone.Do("tap apply_all_button");
				phone.Do("tap Good");
				phone.Do("tap ApplyButton");
				phone.Do("back");
				Assert.Contains("pi_detail_tasks_completed_value TextView \"2/2\"", phone.Do("back"));

				phone.Do("tap actionbar_item");
				string complete = phone.Do("pick MenuList 8");
				Assert.Contains("actionbar_title TextView \"COMPLETE\"", complete);
				// With every task rated, the completion form shows 100%.
				Assert.Contains("rating TextView \"100%\"", complete);
				phone.Do("type time_taken_et 40");
				string list = phone.Do("tap actionSubmitBtn");
				Assert.StartsWith("== MyWorksIssuedList", list);
				// Completing drops Roof Inspection from the list, leaving one row, and the server
				// holds it as ReadyForQA with a Completed event of 40 minutes.
				Assert.Contains("inspectionWOList MvxListView (1 row)", list);
				Assert.DoesNotContain("Roof Inspection", list);

				lock (server.Store)
				{
					var roof = server.Store.InspectionOf(1902);
					Assert.Equal(InspectionStatus.ReadyForQA, roof.Status);
					Assert.Contains(roof.Histories, h => h.Event == HistoryEvent.Comment && h.DurationInMinutes == 30 && h.Notes == "Checked the drains");
					Assert.Contains(roof.Histories, h => h.Event == HistoryEvent.Completed && h.DurationInMinutes == 40);
					// Good was stored as ScaleId 4 on the roof's task.
					Assert.Equal(4, server.Store.InspectionTaskOf(1922).ScaleId);
				}
			}
		}

		[Fact]
		public void CompleteIsRefusedWhileATaskIsUnrated()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server))
			{
				OpenMyInspections(phone);
				phone.Do("pick inspectionWOList 1");
				phone.Do("tap actionbar_item");
				// Roof Inspection still has unrated tasks here, so Complete shows an alert instead
				// of its form, and the positive button returns to the detail.
				string refused = phone.Do("pick MenuList 8");
				Assert.Contains("-- alert:", refused);
				Assert.StartsWith("== MyWorksInspectionDetail", phone.Do("button positive"));
				lock (server.Store)
				{
					var roof = server.Store.InspectionOf(1902);
					// Nothing changed on the server: the status stays InProgress and no Completed
					// event was added.
					Assert.Equal(InspectionStatus.InProgress, roof.Status);
					Assert.DoesNotContain(roof.Histories, h => h.Event == HistoryEvent.Completed);
				}
			}
		}

		[Fact]
		public void RaiseACorrectiveWorkOrderFromAPendingFinding()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server))
			{
				phone.Do("tap witget_icon_overview");
				// From Overview, Property Inspections opens the tasks awaiting correction, and the
				// seed holds one.
				string pending = phone.Do("tap Property Inspections");
				Assert.StartsWith("== PendingRequiresCorrectionTask", pending);
				Assert.Contains("requiresCorrectionList MvxListView (1 row)", pending);
				Assert.Contains("[0] Exit signs lit | Harbour Point | Harbour Point Annex", pending);

				string detail = phone.Do("pick requiresCorrectionList 0");
				Assert.StartsWith("== RequiresCorrectionTaskDetail", detail);
				Assert.Contains("note_textview TextView \"Exit sign dark\"", detail);
				Assert.Contains("- TextView \"exit-sign.txt\"", detail);

				string create = phone.Do("tap create_wo_button");
				Assert.StartsWith("== Create", create);
				// The new work order's text is the task name and its note on two lines; the dump
				// escapes the newline, hence the doubled backslash in the expected string.
				Assert.Contains("textExitText EditText \"Exit signs lit\\nExit sign dark\"", create);
				phone.Do("pick floor_spinner 1");
				phone.Do("pick request_spinner 2");
				Assert.StartsWith("== CreateInspectionConfirmation", phone.Do("tap Createbtn"));
				lock (server.Store)
				{
					// Creating the work order links the task to it through WorkOrderId, which TrOf
					// then resolves.
					int? woId = server.Store.InspectionTaskOf(1932).WorkOrderId;
					Assert.NotNull(woId);
					var wo = server.Store.TrOf(woId.Value);
					Assert.Contains("Exit sign dark", wo.Instructions);
					Assert.Equal(1, wo.PropertyID);
				}

				string after = phone.Do("tap okButtonTV");
				Assert.StartsWith("== PendingRequiresCorrectionTask", after);
				// With its only task handled, the pending list shows its empty message.
				Assert.Contains("text_no_result TextView \"No tasks require correction\"", after);
			}
		}

		[Fact]
		public void CreateAnOnDemandInspectionThatThenShowsInMyInspections()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server))
			{
				int before;
				lock (server.Store)
					before = server.Store.Inspections.Count;

				phone.Do("tap witget_icon_create");
				string form = phone.Do("tap Property Inspections");
				Assert.StartsWith("== CreateOnDemandInspection", form);
				// Item 0 of the property selector is blank, so index 1 is Harbour Point.
				Assert.Contains("PropertySelector MvxSpinner \"\" (item 0 of 3:  | Harbour Point | Maple Plaza)", form);
				phone.Do("pick PropertySelector 1");
				phone.Do("pick building_spinner 1");
				Assert.Contains("TemplateSelector MvxSpinner \"Monthly Common Area Inspection\"", phone.Do("pick TemplateSelector 1"));
				phone.Do("type GeneralInspectionNote Check lobby lights");
				phone.Do("type time_taken_et 45");
				Assert.StartsWith("== CreateConfirmation", phone.Do("tap create_button"));
				lock (server.Store)
				{
					Assert.Equal(before + 1, server.Store.Inspections.Count);
					var created = server.Store.Inspections.Last();
					// The stored inspection carries the chosen template and property, the typed
					// note, and the 45 minutes typed as its estimate.
					Assert.Equal(1801, created.TemplateId);
					Assert.Equal(1, created.PropertyId);
					Assert.Equal(1002, created.EmployeeAssignedId);
					Assert.Equal("Check lobby lights", created.GeneralInspectionNote);
					Assert.Equal(45, created.EstimatedCompletionTimeInMinutes);
					// Four tasks are created for it, matching the 0/4 shown for the seeded
					// inspection of the same template.
					Assert.Equal(4, server.Store.InspectionTasks.Count(t => t.InspectionId == created.ID));
				}

				// My Work keeps the property chosen on the form: Harbour Point has 1901 and the new one (due first).
				Assert.StartsWith("== Home", phone.Do("tap okButtonTV"));
				string overview = phone.Do("tap witget_icon_my_work");
				Assert.Contains("PropertyPicker PropertyPicker \"Harbour Point\"", overview);
				// The expected text includes the dump's line break and indentation, so the count
				// of 2 must sit on the line right under its label.
				Assert.Contains("textView1 TextView \"My Property Inspections\"\n      textView2 TextView \"2\"", overview);
				Assert.Contains("inspectionWOList MvxListView (2 rows)", phone.Do("tap My Property Inspections"));
				Assert.Contains("pi_detail_inspection_notes_value TextView \"Check lobby lights\"", phone.Do("pick inspectionWOList 0"));
			}
		}
	}
}
