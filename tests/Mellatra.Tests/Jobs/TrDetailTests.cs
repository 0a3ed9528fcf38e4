/*
 * Drives the app screen by screen through text commands to a Phone, each of which returns a dump
 * of the screen it ends on, then checks that dump and the server's in-memory store. Each UI test
 * starts its own server on port 0, so the system picks a free port, and uses a freshly signed-in
 * phone. Because of that, no test sees another test's changes to TR 10001 (WO 5001). The
 * navigation helpers assert that they reached the detail of 10001 before a test goes on. The
 * billing class skips the UI: it builds the service-line view model inside the shared Core fixture
 * and switches the signed-in user's company to show which billing workflow the resolver hands out.
 */
using System.IO;
using System.Linq;
using Cirrious.CrossCore;
using Mellatra.Core;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.ViewModels.Tr.Service;
using Mellatra.Core.Views.Tr.Service;
using Mellatra.Employees.Api.Models;
using Mellatra.Stubs.EmployeesApi;
using Mellatra.Tests.Core;
using Mellatra.Workflow;
using Mellatra.Workflow.Equity;
using Xunit;
using static Mellatra.Tests.Jobs.SignInTests;

namespace Mellatra.Tests.Jobs
{
	/// <summary>Services, lease, messages and attachments of a tenant request, and creating one, on the phone stand-in against the server stand-in.</summary>
	public class TrDetailTests
	{
		/// <summary>The technician's own TR 10001 (WO 5001, Blue Fin Cafe): Home MY WORK → My Tenant Requests → first row.</summary>
		private static void OpenMyTr(Phone phone)
		{
			// The list is expected to show TR 10001 as row 0. The asserts below catch a change in
			// sort order or seed data before a test acts on the wrong work order.
			phone.Do("tap witget_icon_my_work");
			phone.Do("tap My Tenant Requests");
			string detail = phone.Do("pick wo_List 0");
			Assert.StartsWith("== WoDetailActivity", detail);
			Assert.Contains("10001", detail);
		}

		/// <summary>The supervisor's way to TR 10001: Home OVERVIEW → Tenant Requests → Open → first row.</summary>
		private static void OpenOpenTr(Phone phone)
		{
			// On the overview list, row 0 is the Tenant Requests entry; tapping Open then shows
			// the open queue, whose row 0 must be 10001.
			phone.Do("tap witget_icon_overview");
			phone.Do("pick lstOverview 0");
			phone.Do("tap Open");
			string detail = phone.Do("pick wo_List 0");
			Assert.StartsWith("== WoDetailActivity", detail);
			Assert.Contains("10001", detail);
		}

		/// <summary>
		/// The detail screens keep their sub-screens (Services, Messages, Attachments) behind the
		/// header menu, so the menu is opened first. The dump of the chosen screen is returned.
		/// </summary>
		private static string Menu(Phone phone, string item)
		{
			phone.Do("tap headerButton");
			return phone.Do("tap " + item);
		}

		[Fact]
		public void ServiceLinesFromTheCatalogueAreSavedAsTheAppBillsThem()
		{
			// the Equity company: its external labour is tax-free
			string seed = Path.Combine(Directory.CreateTempSubdirectory("mellatra-seed-").FullName, "seed.json");
			// Plain text replace on the packaged seed. If the JSON formatting ever changes, the
			// replace silently does nothing and the user stays in DEMO. The external line would
			// then keep its labour tax and the 0.00 asserts below would fail.
			File.WriteAllText(seed, File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "seed.json")).Replace("\"ShortName\": \"DEMO\"", "\"ShortName\": \"Equity\""));
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0", seed))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				OpenOpenTr(phone);
				// A supervisor is used because the Open queue is reached through the overview,
				// which OpenOpenTr walks.
				string list = Menu(phone, "Services");
				Assert.StartsWith("== WoServiceList", list);
				// The work order starts without services, so the lines found in the store at the
				// end were all created by this test.
				Assert.Contains("no_service TextView \"No services\"", list);

				phone.Do("tap add_service");
				string picker = phone.Do("tap service_picker");
				Assert.StartsWith("== ServicePicker", picker);
				Assert.Contains("request_type_services_tab TextView \"Plumbing\"", picker);
				Assert.Contains("[0] Drain clearing", picker);

				// Picking the first catalogue row opens the entry form prefilled from the
				// catalogue item. The amounts show what the app computes before anything is
				// edited.
				string entry = phone.Do("pick search_listView 0");
				Assert.StartsWith("== WoService", entry);
				Assert.Contains("woservice_labour EditText \"85.00\"", entry);
				Assert.Contains("woservice_labour_tax EditText \"11.05\"", entry);
				Assert.Contains("woservice_admin EditText \"10.00\"", entry);
				Assert.Contains("total TextView \"123.00\"", entry);

				string saved = phone.Do("tap submit");
				Assert.StartsWith("== WoServiceList", saved);
				// The list row repeats the saved total and adds the billable flag, so the list is
				// built from the saved line and not only from the form.
				Assert.Contains("[0] Drain clearing | Qty: 1.00 | Total: $123.00 (Billable)", saved);
				Assert.Contains("services_total TextView \"Total: $123.00\"", saved);

				// all other services (Breaker reset is Electrical); one with external labour
				phone.Do("tap add_service");
				phone.Do("tap service_picker");
				// The All Services tab drops the request-type filter, so services of other types
				// such as Electrical appear too. After-hours call-out is expected at index 0
				// there.
				string all = phone.Do("tap All Services");
				Assert.Contains("[1] Breaker reset", all);
				Assert.Contains("[0] After-hours call-out", all);
				phone.Do("pick search_listView 0");
				// Marking the line external re-runs the tax calculation. Under the Equity workflow
				// the labour tax drops to 0.00 at once.
				Assert.Contains("woservice_labour_tax EditText \"0.00\"", phone.Do("tap woservice_external"));
				Assert.Contains("[1] After-hours call-out | Qty: 1.00 | Total: $150.00 (Billable) (External)", phone.Do("tap submit"));

				// The store is shared with the running server, so it is read under a lock on it,
				// as everywhere in these tests.
				lock (server.Store)
				{
					// Single throws on zero or several matches, so these lookups also prove that
					// each service was saved exactly once on WO 5001.
					var line = server.Store.WorkOrderServices.Single(x => x.WorkOrderID == 5001 && x.ServiceID == 801);
					Assert.True(line.IsBillable);
					Assert.Equal(85, line.LabourAmount);
					Assert.Equal(11.05, line.LabourTaxAmount);
					Assert.Equal(10, line.AdminAmount);
					var external = server.Store.WorkOrderServices.Single(x => x.WorkOrderID == 5001 && x.ServiceID == 805);
					Assert.Equal(150, external.LabourAmount);
					Assert.Equal(0, external.LabourTaxAmount);
				}
			}
		}

		[Fact]
		public void AnotherLeaseOfTheTenantIsChosenAndShownOnTheServiceList()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				OpenOpenTr(phone);
				Assert.Contains("lease_code TextView \"Lease L-301 - HP-200\"", Menu(phone, "Services"));

				// The lease code list marks the work order's current lease L-301 with [x]. Picking
				// it opens the units leased under that code.
				string codes = phone.Do("tap change_lease");
				Assert.StartsWith("== LeaseCodeList", codes);
				Assert.Contains("[0] L-301 | [x]", codes);

				string units = phone.Do("pick lease_code_list 0");
				Assert.StartsWith("== FilteredLease", units);
				Assert.Contains("[1] Unit Code HP-B1 | Storage > B1 > Harbour Point Tower > Harbour Point | [ ]", units);
				// Row 1 is unit HP-B1. After select_lease the app returns to the code list, and
				// back returns to the service list with the new unit shown.
				phone.Do("pick lease_list 1");
				Assert.StartsWith("== LeaseCodeList", phone.Do("tap select_lease"));

				string list = phone.Do("back");
				Assert.StartsWith("== WoServiceList", list);
				Assert.Contains("lease_code TextView \"Lease L-301 - HP-B1\"", list);
				// The saved lease is checked on the server, not only on screen, so the choice must
				// have been sent and not just kept locally.
				lock (server.Store)
					Assert.Equal(903, server.Store.WorkOrdersTr.Single(w => w.ID == 5001).LeaseID);
			}
		}

		[Fact]
		public void NewMessageIsSentAndAppearsInTheThread()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				OpenMyTr(phone);
				string thread = Menu(phone, "Messages");
				Assert.StartsWith("== WoDetailMessageActivity", thread);
				// The thread starts with one message, so the count of two after saving proves that
				// one message was added.
				Assert.Contains("messageList ListView (1 row)", thread);

				phone.Do("tap newBtn");
				phone.Do("type subject Parts ordered");
				phone.Do("type body The new trap arrives tomorrow morning.");
				string sent = phone.Do("tap saveBtn");

				// Saving hides the compose panel again. The new message is rendered with escaped
				// line breaks, and there are two spaces after "Subject:".
				Assert.Contains("newMessagePanel LinearLayout [hidden]", sent);
				Assert.Contains("messageList ListView (2 rows)", sent);
				Assert.Contains("From: Terry Tech\\n\\nSubject:  Parts ordered\\n\\nThe new trap arrives tomorrow morning.", sent);
				lock (server.Store)
				{
					// The message must be linked to WO 5001 and sent from the signed-in
					// technician, id 1001.
					var message = server.Store.Messages.Single(m => m.Subject == "Parts ordered");
					Assert.Equal(5001, message.WorkOrderID);
					Assert.Equal(1001, message.EmployeeFromID);
				}
			}
		}

		[Fact]
		public void PhotoIsAttachedAndAnAttachmentOpens()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				// The starting count is taken from the store so that the test does not depend on
				// how many attachments the seed holds.
				int before;
				lock (server.Store)
					before = server.Store.FileAttachments.Count(f => f.WorkOrderID == 5001);

				OpenMyTr(phone);
				string attachments = Menu(phone, "Attachments");
				Assert.StartsWith("== WoDetailAttachmentActivity", attachments);
				// The expected text stops at "row" so that it matches both "(1 row)" and "(2
				// rows)", whatever the seed count.
				Assert.Contains("trdetail_childlist AttachmentList (" + before + " row", attachments);

				phone.Do("tap newBtn");
				// Option 1 of the attach dialog launches the camera intent. The "camera ok"
				// command then returns a photo to the app.
				Assert.Contains("-- intent: android.media.action.IMAGE_CAPTURE", phone.Do("pick dialog 1"));
				string after = phone.Do("camera ok");
				Assert.StartsWith("== WoDetailAttachmentActivity", after);
				Assert.Contains("trdetail_childlist AttachmentList (" + (before + 1) + " rows)", after);
				// The uploaded photo's file name begins with Peltatix_. The store check below
				// requires exactly one such attachment on WO 5001.
				Assert.Contains("Peltatix_", after);
				lock (server.Store)
					Assert.Single(server.Store.FileAttachments, f => f.WorkOrderID == 5001 && f.FileName.StartsWith("Peltatix_"));

				// Row 0 is a seeded attachment, sink-leak-notes.txt. Opening it hands the file to
				// a VIEW intent instead of showing it in the app.
				string opened = phone.Do("pick trdetail_childlist 0");
				Assert.Contains("-- intent: android.intent.action.VIEW", opened);
				Assert.Contains("sink-leak-notes.txt", opened);
			}
		}

		[Fact]
		public void TenantRequestIsCreatedWithItsLocationTenantAndPhoto()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				Assert.StartsWith("== CreateList", phone.Do("tap witget_icon_create"));
				string form = phone.Do("tap Tenant Request");
				Assert.StartsWith("== Create", form);
				Assert.Contains("screenTitle TextView \"Create Work Order\"", form);

				// The spinners are chosen by index in the order property, building, floor, tenant,
				// contact, request type. Each choice filters the next spinner, so changing this
				// order changes what the indexes select.
				phone.Do("pick tr_ca_pp_property 1");
				phone.Do("pick building_spinner 1");
				phone.Do("pick floor_spinner 2");
				phone.Do("pick tenant_spinner 1");
				phone.Do("pick contact_spinner 1");
				string filled = phone.Do("pick request_spinner 3");
				Assert.Contains("floor_spinner ASpinner \"2\"", filled);
				Assert.Contains("tenant_spinner ASpinner \"Blue Fin Cafe\"", filled);
				Assert.Contains("request_spinner ASpinner \"HVAC\"", filled);
				phone.Do("type textExitText Leaking radiator in lobby");
				phone.Do("tap create_tropen_attach_rb");
				phone.Do("pick dialog 1");
				// Once a photo is taken, the ATTACH PHOTO prompt is hidden. This shows that the
				// photo is held for the new request before it is created.
				Assert.Contains("attach_textview TextView \"ATTACH PHOTO\" [hidden]", phone.Do("camera ok"));

				string done = phone.Do("tap Createbtn");
				Assert.StartsWith("== CreateDone", done);
				Assert.Contains("txtTitle2 TextView \"Would you like to create another one?\"", done);

				lock (server.Store)
				{
					// The new work order is found by its unique instructions text. The single
					// attachment proves that the photo was uploaded together with the request.
					var wo = server.Store.WorkOrdersTr.Single(w => w.Instructions == "Leaking radiator in lobby");
					Assert.Equal(702, wo.AreaID);
					Assert.Equal(301, wo.TenantID);
					Assert.Equal(603, wo.RequestTypeID);
					Assert.Single(server.Store.FileAttachments, f => f.WorkOrderID == wo.ID);
				}
				// Answering no to "create another" returns to Home.
				Assert.StartsWith("== Home", phone.Do("tap btn_no"));
			}
		}
	}

	/// <summary>The service lines' billing rule: the user's company picks the TR billing workflow, which decides whether external labour is taxed.</summary>
	[Collection("Core")]
	public class TrDetailBillingTests
	{
		/// <summary>
		/// The empty constructor asks xUnit for the Core collection fixture, so the app core and
		/// resolver are set up first. The collection also keeps these tests from running in
		/// parallel with others that change the shared AppGlobal.User.
		/// </summary>
		public TrDetailBillingTests(CoreFixture core)
		{
		}

		/// <summary>
		/// Builds a line for one external after-hours call-out: 150 of labour at a 13% tax rate,
		/// quantity 1.
		/// </summary>
		private static WorkOrderServiceViewModel ExternalCallOut(IWorkflowResolver resolver)
		{
			var line = new WorkOrderServiceViewModel(resolver)
			{
				Service = new ServiceView(new Service { Description = "After-hours call-out", IsBillable = true, LabourAmount = 150, LabourTaxRate = 13 }, 1d, false)
			};
			line.Quantity = 1;
			line.IsExternal = true;
			return line;
		}

		[Fact]
		public void ExternalLabourKeepsItsTaxUnderTheStandardWorkflowAndIsTaxFreeUnderEquity()
		{
			// AppGlobal.User is shared by every test in the collection. The finally block puts
			// back its company name even when an assert fails.
			var resolver = Mvx.Resolve<IWorkflowResolver>();
			string company = AppGlobal.User.CompanyShortName;
			try
			{
				AppGlobal.User.CompanyShortName = "DEMO";
				// The resolver chooses the TR billing workflow at the moment it is read, from the
				// current user's company. The same resolver gives a different type after the name
				// changes.
				Assert.IsType<StandardTrBillingWorkflow>(resolver.TrBilling);
				var standard = ExternalCallOut(resolver);
				// Under the standard workflow external labour is still taxed: 13% of 150 is 19.5,
				// and the total is 150 + 19.5 = 169.5.
				Assert.Equal(19.5, standard.LabourTaxAmount);
				Assert.Equal(19.5, standard.ServiceLabourTaxAmount);
				Assert.Equal(169.5, standard.Total);

				AppGlobal.User.CompanyShortName = "Equity";
				Assert.IsType<EquityTrBillingWorkflow>(resolver.TrBilling);
				var equity = ExternalCallOut(resolver);
				Assert.Equal(0, equity.LabourTaxAmount);
				Assert.Equal(0, equity.ServiceLabourTaxAmount);
				// Editing the labour amount to 200 keeps the tax at 0, and the total becomes just
				// 200.
				equity.LabourAmount = 200;
				Assert.Equal(0, equity.LabourTaxAmount);
				Assert.Equal(200, equity.Total);

				// With the line no longer external, the service's catalogue tax comes back at
				// 19.5. It is still based on the catalogue amount of 150, not on the edited 200.
				equity.IsExternal = false;
				Assert.Equal(19.5, equity.ServiceLabourTaxAmount);
			}
			finally
			{
				AppGlobal.User.CompanyShortName = company;
			}
		}
	}
}
