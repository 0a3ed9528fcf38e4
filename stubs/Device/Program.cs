// Stand-in for the phone (the Android host): installs and starts the app, then reads touch commands and prints the screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Acr.UserDialogs;
using Android.Runtime;

namespace Mellatra.Device
{
	/// <summary>
	/// dotnet run --project stubs/Device -- [data folder] [--verbose]
	/// Starts the app's MainLauncher activity on the stand-in Android host, prints the screen and "#ready", then for each
	/// command line on standard input runs it, lets the app run until idle, prints the screen and "#ready" again.
	/// </summary>
	internal static class Program
	{
		/// <summary>How long a command may keep the app busy before the screen is printed anyway.</summary>
		private static readonly TimeSpan BusyTimeout = TimeSpan.FromSeconds(15);

		/// <summary>How long the app is left alone before work that awaits the user counts as idle.</summary>
		private static readonly TimeSpan WaitingSlice = TimeSpan.FromMilliseconds(500);

		public static int Main(string[] args)
		{
			bool verbose = args.Contains("--verbose");
			var dataDir = Path.GetFullPath(args.FirstOrDefault(a => !a.StartsWith("--")) ?? Path.Combine(Environment.CurrentDirectory, "data"));
			Directory.CreateDirectory(dataDir);

			// Standard output carries screens only; whatever else is written (logcat, the app's console) goes to the log.
			var output = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { NewLine = "\n" };
			var log = new DeviceLog(Path.Combine(dataDir, "device.log"), verbose ? Console.Error : null);
			Console.SetOut(log);
			Console.SetError(log);
			StandInHost.EchoLogcat = true;
			// The phone's system locale (Java.Util.Locale.Default reads the current culture): en-US as a new phone has it.
			var locale = CultureInfo.GetCultureInfo("en-US");
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = locale;
			CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = locale;
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => log.Note("unhandled: " + e.ExceptionObject);
			log.Note("device starts, data folder " + dataDir);

			AppPackage package;
			try
			{
				package = AppPackage.Load();
			}
			catch (Exception ex)
			{
				return Fail(output, log, "cannot load the app " + AppPackage.AssemblyName + ": " + ex.Message);
			}
			if (package.LauncherType == null)
				return Fail(output, log, "the app has no [Activity(MainLauncher = true)]");

			StandInHost.AppAssembly = package.Assembly;
			if (package.PackageName != null)
				StandInHost.PackageName = package.PackageName;
			if (package.VersionName != null)
				StandInHost.VersionName = package.VersionName;
			if (package.VersionCode.HasValue)
				StandInHost.VersionCode = package.VersionCode.Value;
			// The app counts as busy while an Acr loading dialog shows.
			StandInHost.BusyChecks.Add(() => UserDialogs.Open.Any(d => d.Kind == DialogKind.Loading));
			// ... and while it waits for the server.
			var network = NetworkActivity.Watch();
			StandInHost.BusyChecks.Add(() => network.IsBusy);
			log.Note("package " + StandInHost.PackageName + " " + StandInHost.VersionName + " (" + StandInHost.VersionCode + "), application " +
				(package.ApplicationType?.FullName ?? "(none)") + ", launcher " + package.LauncherType.FullName);

			var dialogs = new DialogStack();
			var screen = new ScreenPrinter(output, dialogs, log);
			var commands = new Commands(output, dialogs);

			StandInHost.Start(package.ApplicationType, package.LauncherType, dataDir);
			if (!RunUntilIdle(dialogs))
				output.WriteLine("! the app is still busy");
			Show(output, screen);

			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				log.Note("> " + line);
				try
				{
					commands.Execute(line);
				}
				catch (CommandException ex)
				{
					output.WriteLine("! " + ex.Message);
				}
				if (commands.QuitRequested)
					break;
				if (!RunUntilIdle(dialogs))
					output.WriteLine("! the app is still busy");
				Show(output, screen);
			}

			log.Note("device stops");
			StandInHost.Stop();
			output.Flush();
			log.Dispose();
			return 0;
		}

		/// <summary>
		/// Runs the app until it is idle. Work that awaits the user (an open dialog other than a loading or progress
		/// one, or an outside request such as the camera) counts as idle once nothing else has happened for a while.
		/// </summary>
		private static bool RunUntilIdle(DialogStack dialogs)
		{
			var deadline = DateTime.UtcNow + BusyTimeout;
			while (!StandInHost.RunUntilIdle(WaitingSlice))
			{
				if (WaitsForUser(dialogs))
					return true;
				if (DateTime.UtcNow >= deadline)
					return false;
			}
			return true;
		}

		private static bool WaitsForUser(DialogStack dialogs)
		{
			if (StandInHost.PendingRequest != null)
				return true;
			switch (dialogs.Top)
			{
				case DialogRequest request:
					return request.Kind != DialogKind.Loading;
				case global::Android.App.ProgressDialog _:
					return false;
				default:
					return dialogs.Top != null;
			}
		}

		private static void Show(TextWriter output, ScreenPrinter screen)
		{
			try
			{
				StandInHost.DrawFrame();
				screen.Print();
			}
			catch (Exception ex)
			{
				output.WriteLine("! the screen could not be read: " + ex.GetType().Name + ": " + ex.Message);
			}
			output.WriteLine("#ready");
			output.Flush();
		}

		private static int Fail(TextWriter output, DeviceLog log, string message)
		{
			log.Note(message);
			output.WriteLine("! " + message);
			output.Flush();
			return 2;
		}
	}
}
