using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;
using Mellatra.Stubs.EmployeesApi;
using Xunit;

namespace Mellatra.Tests.Jobs
{
	/// <summary>Account, directory and geo-dispatch, on the phone stand-in against the server stand-in.</summary>
	public class AccountTests
	{
		/// <summary>
		/// A fresh folder per call keeps phones from sharing stored sessions or logs.
		/// </summary>
		private static string NewDataFolder()
		{
			return Directory.CreateTempSubdirectory("mellatra-phone-").FullName;
		}

		/// <summary>
		/// Passing a data folder lets the caller open a second Phone on it later. Without one, each
		/// sign-in starts clean.
		/// </summary>
		private static Phone SignedIn(EmployeesApiServer server, string user, string password, string data = null)
		{
			var phone = new Phone(data ?? NewDataFolder());
			SignInTests.SetServer(phone, server);
			SignInTests.SignIn(phone, user, password);
			return phone;
		}

		/// <summary>Waits for work the app finishes off the UI queue (a save after a screen closes, a late answer).</summary>
		private static bool Eventually(Func<bool> condition)
		{
			// Up to 100 checks, 100 ms apart (about 10 seconds), then one last check, so a
			// condition that turns true during the final sleep still counts.
			for (int i = 0; i < 100; i++)
			{
				if (condition())
					return true;
				Thread.Sleep(100);
			}
			return condition();
		}

		[Fact]
		public void SignInWithCompanySsoOpensHome()
		{
			// The folder is kept so device.log can be read after the phone is disposed.
			string data = NewDataFolder();
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			{
				using (var phone = new Phone(data))
				{
					// Login asks the server just chosen whether it offers SSO, then shows the button.
					SignInTests.SetServer(phone, server);
					// The SSO button appears only after the server's answer arrives, so the screen
					// is polled. phone.Screen as the message shows the last screen on failure.
					Assert.True(Eventually(() => phone.Do("screen").Contains("login_okta_btn Button \"Sign in with SSO\"\n")), phone.Screen);
					phone.Do("tap login_okta_btn");
					phone.Do("type sso_email_et nobody@demo.example");
					// An address the server does not know leaves the app on Login with an error
					// text.
					string refused = phone.Do("tap sso_login");
					Assert.StartsWith("== Login", refused);
					Assert.Contains("login_okta_error_tv TextView \"Login failed.", refused);

					phone.Do("type sso_email_et tech@demo.example");
					string home = phone.Do("tap sso_login");
					Assert.StartsWith("== Home", home);
					Assert.Contains("screenTitle TextView \"Terry Tech\"", home);
				}

				// the identity provider's redirect with the code reached the app's own web view client
				Assert.Contains("MellatraWebViewClient.ShouldOverrideUrlLoading(example-scheme://access_token?code=", File.ReadAllText(Path.Combine(data, "device.log")));
				// The server kept a user agent for employee 1001, showing that the sign-in went
				// through its SSO path.
				lock (server.Store)
					Assert.NotNull(server.Store.EmployeeOf(1001).Account.UserAgent);
			}
		}

		[Fact]
		public void UnverifiedEmailIsAskedForOnHomeAndTheVerificationMailIsSent()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\nora", "nora123"))
			{
				// This account's e-mail is unverified, so after sign-in the app moves on its own
				// to the verification screen.
				Assert.True(Eventually(() => phone.Do("screen").StartsWith("== EmailVerificationActivity")), phone.Screen);
				Assert.Contains("txt_primary_email_address TextView \"nora@demo.example\"", phone.Screen);

				phone.Do("type et_primary_email nora.newmail@demo.example");
				string sent = phone.Do("tap btn_verify");
				// Verifying shows a confirmation dialog, and its positive button returns to Home.
				Assert.Contains("-- dialog: \"Confirmation Required\" / \"A verification e-mail has been sent.", sent);
				Assert.StartsWith("== Home", phone.Do("button positive"));

				lock (server.Store)
				{
					// The server has both the new address and one verification mail for employee
					// 1010 with that address.
					Assert.Equal("nora.newmail@demo.example", server.Store.EmployeeOf(1010).Account.Email);
					Assert.Contains(server.Store.Outbox, x => x.Kind == "email-verification" && x.EmployeeID == 1010 && x.Detail == "nora.newmail@demo.example");
				}
			}
		}

		[Fact]
		public void InvalidEmailIsRefusedAndRemindLaterPostponesTheQuestion()
		{
			string data = NewDataFolder();
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			{
				using (var phone = SignedIn(server, "demo\\nora", "nora123", data))
				{
					Assert.True(Eventually(() => phone.Do("screen").StartsWith("== EmailVerificationActivity")), phone.Screen);
					// An address with nothing after "@" is refused, and the screen stays put with
					// an error.
					phone.Do("type et_primary_email nora@");
					string refused = phone.Do("tap btn_verify");
					Assert.StartsWith("== EmailVerificationActivity", refused);
					Assert.Contains("txt_error TextView \"Enter a valid e-mail address.\"", refused);

					Assert.StartsWith("== Home", phone.Do("tap btn_remind_later"));
				}

				// A second Phone on the same folder keeps the session. The 500 ms pause gives a
				// late switch to the verification screen time to show, so Home here means none
				// came.
				using (var phone = new Phone(data))
				{
					Thread.Sleep(500);
					Assert.StartsWith("== Home", phone.Do("screen"));
				}

				lock (server.Store)
				{
					// Nothing changed on the server: the old address is kept and no verification
					// mail was queued.
					Assert.Equal("nora@demo.example", server.Store.EmployeeOf(1010).Account.Email);
					Assert.DoesNotContain(server.Store.Outbox, x => x.Kind == "email-verification");
				}
			}
		}

		[Fact]
		public void SignOutFromTheSideMenuWipesTheSessionAndShowsLogin()
		{
			string data = NewDataFolder();
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			{
				// The empty using block signs in and disposes the phone, leaving only the stored
				// session in the folder.
				using (SignedIn(server, "demo\\tech", "tech123", data))
				{
				}

				// Reopening on that folder goes straight to Home without signing in.
				using (var phone = new Phone(data))
				{
					Assert.StartsWith("== Home", phone.Screen);
					phone.Do("tap headerButton");
					// "Log Out" is tapped by its menu text, and it asks for confirmation before
					// signing out.
					Assert.Contains("-- dialog: \"Confirmation Required\" / \"Are you sure you want to log out?\"", phone.Do("tap Log Out"));
					string login = phone.Do("button positive");

					Assert.StartsWith("== Login", login);
					// The server recorded a sign-out for employee 1001.
					lock (server.Store)
						Assert.Contains(server.Store.Outbox, x => x.Kind == "signout" && x.EmployeeID == 1001);

					// signing in again works in the same session
					Assert.StartsWith("== Home", SignInTests.SignIn(phone, "demo\\tech", "tech123"));
					phone.Do("tap headerButton");
					phone.Do("tap Log Out");
					phone.Do("button positive");
				}

				// After the last sign-out, a fresh Phone on the same folder starts at Login, so
				// the session was removed from storage too.
				using (var phone = new Phone(data))
					Assert.StartsWith("== Login", phone.Screen);
			}
		}

		[Fact]
		public void ContactSupportOpensTheMailWithLogsAndDatabaseZipped()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\tech", "tech123"))
			{
				phone.Do("tap headerButton");
				Assert.StartsWith("== HomeDetail", phone.Do("tap Customer Support"));
				string mail = phone.Do("tap contact_support_button");

				// The zip names carry run-dependent digits and underscores, so the pattern allows
				// any, but it fixes the support address, the subject and the order of the two
				// attachments.
				Assert.Matches(new Regex(@"-- mail: to mobilesupport@support-desk\.example ""Support Request"" attachments \[diag_[0-9_]+\.zip, db_[0-9_]+\.zip\]"), mail);
			}
		}

		[Fact]
		public void EmployeeFromTheDirectoryCanBeCalledOrMailed()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				// The search hub's row 1 is the employee directory.
				string hub = phone.Do("tap witget_icon_search");
				Assert.StartsWith("== SearchList", hub);
				Assert.Contains("[1] Employees", hub);

				string list = phone.Do("pick search_listView 1");
				Assert.StartsWith("== EmployeeDirectoryList", list);
				string[] expected;
				// The expected names are worked out from the store: employees that are neither
				// pool nor vendor and share at least one property with employee 1002, sorted by
				// name, since the list is checked against that order.
				lock (server.Store)
					expected = server.Store.Employees.Where(e => !e.Employee.IsPool && !e.Employee.IsVendor && e.PropertyIDs.Intersect(server.Store.EmployeeOf(1002).PropertyIDs).Any())
						.Select(e => e.FullName).OrderBy(n => n).ToArray();
				Assert.Contains("search_list ListView (" + expected.Length + " rows)", list);
				// The row picked below is the name's index in that sorted list.
				int row = Array.IndexOf(expected, "Terry Tech");

				string detail = phone.Do("pick search_list " + row);
				Assert.StartsWith("== EmployeeDetail", detail);
				Assert.Contains("WOListTopTextView TextView \"Terry Tech\"", detail);

				// Tapping a shown phone number opens a tel: intent with the dashes removed, so
				// 555-0101 becomes tel:5550101.
				Assert.Contains("-- intent: android.intent.action.VIEW tel:5550101", phone.Do("tap 555-0101"));
				Assert.Contains("-- intent: android.intent.action.VIEW mailto:tech@demo.example", phone.Do("tap tech@demo.example"));
			}
		}

		[Fact]
		public void TenantContactAndVendorFromTheDirectoryCanBeCalledOrMailed()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\super", "super123"))
			{
				phone.Do("tap witget_icon_search");
				// Hub row 2 lists tenants, and row 0 of that list is the tenant checked here.
				Assert.Contains("[0] Blue Fin Cafe", phone.Do("pick search_listView 2"));
				string tenant = phone.Do("pick search_list 0");
				Assert.StartsWith("== TenantDetail", tenant);
				Assert.Contains("WOListTopTextView TextView \"Blue Fin Cafe\"", tenant);
				Assert.Contains("-- intent: android.intent.action.VIEW tel:5550301", phone.Do("tap 555-0301"));

				phone.Do("tap headerButton");
				string contacts = phone.Do("tap Contacts");
				Assert.StartsWith("== ContactDirectoryList", contacts);
				Assert.Contains("[0] Ana Cruz | Blue Fin Cafe", contacts);
				Assert.StartsWith("== ContactDetail", phone.Do("pick search_list 0"));
				Assert.Contains("-- intent: android.intent.action.VIEW mailto:ana@bluefin.example", phone.Do("tap ana@bluefin.example"));

				// back through the contact list and the tenant list (the tenant detail closed when its contacts opened)
				phone.Do("back");
				phone.Do("back");
				// Two backs leave the contact detail and the contact list, and a third one reaches
				// the hub.
				Assert.StartsWith("== SearchList", phone.Do("back"));
				// Hub row 4 lists vendors with their trade.
				Assert.Contains("[0] Bright Spark Electric | Electrical", phone.Do("pick search_listView 4"));
				string vendor = phone.Do("pick search_list 0");
				Assert.StartsWith("== VendorDetail", vendor);
				Assert.Contains("topTitle TextView \"After Hours Contact\"", vendor);
				Assert.Contains("topTitle TextView \"COI Contact\"", vendor);
				Assert.Contains("-- intent: android.intent.action.VIEW tel:5550598", phone.Do("tap 555-0598"));
			}
		}

		[Fact]
		public void GeoDispatchIsEnabledInSettingsAndTheStatusIsSetOnHome()
		{
			using (var server = EmployeesApiServer.Start("http://127.0.0.1:0"))
			using (var phone = SignedIn(server, "demo\\geo", "geo123"))
			{
				// The geo-dispatch header stays hidden until tracking is enabled.
				Assert.Contains("geo_dispatch_header_linear_layout LinearLayout [hidden]", phone.Screen);
				phone.Do("tap headerButton");
				Assert.StartsWith("== GeoDispatchSettingsActivity", phone.Do("tap Geo Dispatch Settings"));

				// The first tap asks for the location permission; with it granted, the second one enables tracking.
				Assert.Contains("-- dialog: \"ERROR\" / \"Location permission was denied.\"", phone.Do("tap geo_config_switch_selector"));
				phone.Do("button neutral");
				string enabled = phone.Do("tap geo_config_switch_selector");
				Assert.Contains("geo_config_switch_selector CheckBox \"\" [checked]", enabled);
				// A newline right after the type means no "[hidden]" flag, so the working-hours
				// section is now shown.
				Assert.Contains("geo_working_hours_layout RelativeLayout\n", enabled);

				// Working hours on Monday and an Away start, each through its dialog.
				Assert.Contains("StartTimePicker TimePicker 09:00", phone.Do("tap geo_work_hours_monday_switch"));
				phone.Do("type StartTimePicker 07:30");
				phone.Do("type EndTimePicker 16:00");
				Assert.Contains("geo_monday_label_work_hours TextView \"07:30 AM - 04:00 PM\"", phone.Do("tap ButtonOK"));
				phone.Do("tap geo_config_away_switch_selector");
				Assert.Contains("datePicker1 DatePicker", phone.Do("tap geo_away_start_layout"));
				// The away start is tomorrow at 08:00. Date and time are typed into separate
				// pickers, and the saved DateFrom must equal this value exactly.
				var awayFrom = DateTime.Today.AddDays(1).AddHours(8);
				phone.Do("type datePicker1 " + awayFrom.ToString("yyyy-MM-dd"));
				phone.Do("type TimePicker 08:00");
				phone.Do("tap ButtonOK");

				// Leaving the screen with back is what saves the settings, and the saved config is
				// then polled for on the server.
				string home = phone.Do("back");
				Assert.StartsWith("== Home", home);
				Assert.True(Eventually(() => { lock (server.Store) return server.Store.GeoDispatch.TryGetValue(1011, out GeoDispatchConfig c) && c.Enabled; }), "config not saved");
				lock (server.Store)
				{
					var saved = server.Store.GeoDispatch[1011];
					Assert.Contains(saved.Availability, a => a.DayOfWeek == System.DayOfWeek.Monday && a.TimeFrom == new TimeSpan(7, 30, 0) && a.TimeTo == new TimeSpan(16, 0, 0));
					Assert.Equal(awayFrom, saved.Vacation.DateFrom);
				}
				// The next screen is appended so that the notification check covers both outputs.
				home += phone.Do("screen");
				// Once enabled, the status starts as Available.
				Assert.Contains("geo_dispatch_status_available_radio RadioButton \"Available\" [checked]", phone.Screen);
				Assert.Matches(new Regex(@"-- notification #\d+: Geo Dispatch: "), home);

				// While available, the phone's location is reported.
				phone.Do("location 43.6532 -79.3832");
				// The reported coordinates must reach the server exactly as given, for employee
				// 1011.
				Assert.True(Eventually(() => { lock (server.Store) return server.Store.Locations.Any(l => l.Key == 1011 && l.Value.Latitude == 43.6532 && l.Value.Longitude == -79.3832); }), "location not reported");

				// Choosing On Break checks that radio button on screen, and the server's status
				// follows.
				Assert.Contains("geo_dispatch_status_break_radio RadioButton \"On Break\" [checked]", phone.Do("tap geo_dispatch_status_break_radio"));
				Assert.True(Eventually(() => { lock (server.Store) return server.Store.GeoDispatch[1011].Status == EmployeeStatus.Break; }), "status not saved");
			}
		}
	}
}
