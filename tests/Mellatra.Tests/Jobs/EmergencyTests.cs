/*
 * These tests drive a signed-in supervisor's phone against a fresh in-process stub server and
 * check both the rendered screen text and the server's stored communications. Each test starts its
 * own server and phone, so no state is shared between tests. Store reads happen under a lock on
 * the store and bracket the phone actions, so a count taken before can be compared with one taken
 * after. The tests cover three flows: sending from a template, refusing invalid input without
 * storing anything, and browsing sent notifications down to individual recipients.
 */
using System.Linq;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi;
using Mellatra.Stubs.EmployeesApi.Data;
using Xunit;

namespace Mellatra.Tests.Jobs
{
	/// <summary>Emergency communications in MainFrame, as the supervisor demo\super, on the phone against the server.</summary>
	public class EmergencyTests
	{
		/// <summary>
		/// Each caller gets a newly signed-in phone bound to the given server, with these
		/// supervisor credentials.
		/// </summary>
		private static Phone SignedInSupervisor(EmployeesApiServer server) => SignInTests.SignedIn(server, "demo\\super", "super123");

		/// <summary>Home CREATE, "Emergency", step 1 for Harbour Point Annex, step 2 from a template: the server stores it and the phone shows it was sent.</summary>
		private static string OpenStep2ForAnnex(Phone phone)
		{
			Assert.Contains("Emergency", phone.Do("tap witget_icon_create"));
			string step1 = phone.Do("tap Emergency");
			Assert.StartsWith("== MainFrame", step1);
			Assert.Contains("actionbar_title TextView \"Send Notification: Step 1\"", step1);
			phone.Do("pick PropertySelector 1");
			// The building spinner lists its three entries in this order, so picking index 1 on
			// the next line selects Harbour Point Annex.
			Assert.Contains("BuildingSelector MvxSpinner \"All Buildings\" (item 0 of 3: All Buildings | Harbour Point Annex | Harbour Point Tower)", phone.Screen);
			phone.Do("pick BuildingSelector 1");
			// The screen after NextButton is returned, so the caller can assert that step 2
			// opened.
			return phone.Do("tap NextButton");
		}

		[Fact]
		public void SendsAnEmergencyCommunicationFromATemplate()
		{
			// Port 0 lets the operating system choose a free port, so tests do not collide on a
			// fixed address.
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedInSupervisor(server))
			{
				int before;
				// The baseline count is taken before the phone posts anything, so the later check
				// detects exactly one new record.
				lock (server.Store)
					before = server.Store.Communications.Count;

				Assert.Contains("actionbar_title TextView \"Send Notification: Step 2\"", OpenStep2ForAnnex(phone));
				phone.Do("pick NotificationTypeSelector 1");
				// Picking the template fills in the subject and distribution boxes, and the next
				// lines check those values.
				string filled = phone.Do("pick TemplateSelector 1");
				Assert.Contains("TemplateSelector MvxSpinner \"Evacuation\"", filled);
				Assert.Contains("Subject EditText \"Evacuate the building\"", filled);
				Assert.Contains("DistributeEmail CheckBox \"E-mail\" [unchecked]", filled);
				// A sender e-mail is required, and submitting without one is refused, as the next
				// test shows.
				phone.Do("type SenderEmail pm@demo.example");

				string sent = phone.Do("tap SubmitButton");
				Assert.Contains("TopTitle TextView \"The emergency notification was sent.\"", sent);

				lock (server.Store)
				{
					// Exactly one record was added, so Last() is the communication this test sent.
					Assert.Equal(before + 1, server.Store.Communications.Count);
					CommunicationRecord rec = server.Store.Communications.Last();
					Communication comm = rec.Communication;
					Assert.Equal("Evacuate the building", comm.Subject);
					Assert.Equal(2001, comm.TypeID);
					Assert.Equal(1, comm.PropertyID);
					Assert.Equal(12, comm.BuildingID);
					Assert.Equal(0, comm.AreaID);
					// The template left E-mail unchecked, so only SMS and voice are set.
					Assert.False(comm.IsEmail);
					Assert.True(comm.IsSms && comm.IsVoice);
					Assert.Equal("pm@demo.example", comm.SenderEmail);
					Assert.Equal("I am safe", comm.Response1);
					Assert.Equal(1002, comm.EmployeeSentID);
					// The record holds exactly one contact, and the employee list includes 1001
					// but not 1003.
					Assert.Equal(new[] { "Eli Moss" }, rec.Contacts.Select(x => x.Name));
					Assert.Contains(rec.Employees, x => x.EmployeeID == 1001);
					Assert.DoesNotContain(rec.Employees, x => x.EmployeeID == 1003);
					// Concat<CommunicationRecipient> merges employees and contacts into one
					// sequence, so every call of every recipient is checked for the absence of an
					// e-mail channel.
					Assert.DoesNotContain(rec.Employees.Concat<CommunicationRecipient>(rec.Contacts).SelectMany(x => x.Calls), x => x.DeviceType == CommunicationDeviceType.Email);
				}

				// Answering No on the post-send prompt returns to Home.
				Assert.StartsWith("== Home", phone.Do("tap No"));
			}
		}

		[Fact]
		public void NoRecipientsOrNoSenderEmailIsRefusedAndNothingIsSent()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedInSupervisor(server))
			{
				int before;
				lock (server.Store)
					before = server.Store.Communications.Count;

				phone.Do("tap witget_icon_create");
				phone.Do("tap Emergency");
				// Tapping both labels turns off both recipient groups, which triggers the
				// validation alert when NextButton is tapped.
				phone.Do("tap SendToContactsLabel");
				phone.Do("tap SendToEmployeesLabel");
				string refused = phone.Do("tap NextButton");
				Assert.Contains("-- alert: \"Validation Error\" / \"At least one recipient must be selected.", refused);
				phone.Do("button positive");
				// Re-enabling employees alone is enough to pass step 1.
				phone.Do("tap SendToEmployeesLabel");

				Assert.Contains("Step 2", phone.Do("tap NextButton"));
				phone.Do("pick NotificationTypeSelector 1");
				phone.Do("type Subject Gas leak");
				phone.Do("type Message Leave the building now.");
				// Subject, message and type are filled in but the sender e-mail is left blank, so
				// submission is refused and the phone stays on step 2.
				string noEmail = phone.Do("tap SubmitButton");
				Assert.Contains("Sender e-mail cannot be blank.", noEmail);
				Assert.Contains("actionbar_title TextView \"Send Notification: Step 2\"", noEmail);

				// Neither refusal reached the store.
				lock (server.Store)
					Assert.Equal(before, server.Store.Communications.Count);
			}
		}

		[Fact]
		public void ReviewsSentCommunicationsStatisticsAndRecipientsAndReachesThem()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedInSupervisor(server))
			{
				phone.Do("tap witget_icon_overview");
				string list = phone.Do("tap Emergency");
				Assert.Contains("actionbar_title TextView \"Emergency Notifications\"", list);
				// The stub data starts with two sent communications.
				Assert.Contains("CommunicationList MvxListView (2 rows)", list);
				Assert.Contains("[0] Fire alarm | Maple Plaza |", list);
				Assert.Contains("[1] Elevator maintenance | Harbour Point |", list);

				// A contact of the first one: e-mail and text them.
				string detail = phone.Do("tap Elevator maintenance");
				Assert.Contains("SubjectText TextView \"Elevator maintenance\"", detail);
				Assert.Contains("StatusText TextView \"Complete\"", detail);
				Assert.Contains("DistributionChannelText TextView \"E-mail, SMS\"", detail);
				// The action bar menu shows the Contacts entry at index 4 with a count of 2.
				Assert.Contains("[4] Contacts | 2", phone.Do("tap actionbar_item"));
				Assert.Contains("[0] Ana Cruz | Blue Fin Cafe | Harbour Point", phone.Do("tap Contacts"));
				Assert.Contains("[1] SMS | 555-0401 | Delivered", phone.Do("tap Ana Cruz"));
				Assert.Contains("-- intent: android.intent.action.SENDTO mailto:ana@bluefin.example", phone.Do("tap ana@bluefin.example"));
				Assert.Contains("-- intent: android.intent.action.SENDTO sms:555-0401", phone.Do("tap 555-0401"));
				phone.Do("back");
				phone.Do("back");
				// Three backs unwind from contact detail to the contact list, then to the
				// communication, then to the list.
				Assert.Contains("CommunicationList MvxListView (2 rows)", phone.Do("back"));

				// The other one: its statistics, and an employee who answered, called back.
				phone.Do("tap Fire alarm");
				Assert.Contains("[5] Employees | 1", phone.Do("tap actionbar_item"));
				string stats = phone.Do("tap Statistics");
				// The seeded Fire alarm has 2 recipients, 3 calls and 1 failure.
				Assert.Contains("TotalRecipientText TextView \"2\"", stats);
				Assert.Contains("TotalCallsText TextView \"3\"", stats);
				Assert.Contains("TotalFailedText TextView \"1\"", stats);
				Assert.Contains("Response1Text TextView \"I am safe\"", stats);
				Assert.Contains("Response1ResponsesText TextView \"1\"", stats);
				phone.Do("tap actionbar_item");
				Assert.Contains("[0] Terry Tech | Trade", phone.Do("tap Employees"));
				Assert.Contains("[0] Voice | 555-0101 | Answered |", phone.Do("tap Terry Tech"));
				// Tapping a phone number first asks for confirmation, and only the positive button
				// launches the dial intent.
				Assert.Contains("-- confirm: \"555-0101\" [Call | Cancel]", phone.Do("tap 555-0101"));
				Assert.Contains("-- intent: android.intent.action.DIAL tel:555-0101", phone.Do("button positive"));

				// A recipient the server no longer has: an error, and the screen stops loading.
				phone.Do("back");
				// The phone still shows the list loaded earlier, so the next tap asks the server
				// for a recipient that clearing every communication's employees has removed.
				lock (server.Store)
					foreach (var communication in server.Store.Communications)
						communication.Employees.Clear();
				string gone = phone.Do("tap Terry Tech");
				Assert.Contains("A server error occurred. Please try again later.", gone);
				// An error must also clear the loading indicator rather than leave the screen
				// loading.
				Assert.DoesNotContain("-- loading", gone);
			}
		}
	}
}
