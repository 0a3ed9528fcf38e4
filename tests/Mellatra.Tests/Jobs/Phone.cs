/*
 * Runs the device as a separate dotnet process on a data folder; each command goes in as one line,
 * and its reply is every output line up to "#ready", kept as Screen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Mellatra.Tests.Jobs
{
	/// <summary>
	/// Runs the phone stand-in (stubs/Device) as the README starts it, with its data folder, and drives it through its
	/// standard input: each command returns the screen the device prints before "#ready".
	/// </summary>
	public sealed class Phone : IDisposable
	{
		private readonly Process process;

		public string Screen { get; private set; }

		public Phone(string dataDir)
		{
			string testBin = AppContext.BaseDirectory;
			string root = testBin;
			// Walks up from the test binaries until a folder holds Mellatra.sln.
			while (!File.Exists(Path.Combine(root, "Mellatra.sln")))
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			// The configuration is the name of the test output folder's parent; for example,
			// …/bin/Debug/net10.0/ gives Debug, so the device comes from the same build.
			string configuration = new DirectoryInfo(testBin.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
			string device = Path.Combine(root, "stubs", "Device", "bin", configuration, "net10.0", "Mellatra.Device.dll");

			var start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				UseShellExecute = false,
				StandardOutputEncoding = Encoding.UTF8
			};
			start.ArgumentList.Add(device);
			start.ArgumentList.Add(dataDir);
			process = Process.Start(start);
			// Reading the startup screen here leaves each Do with only its own command's reply.
			Screen = ReadScreen();
		}

		public string Do(string command)
		{
			process.StandardInput.WriteLine(command);
			process.StandardInput.Flush();
			Screen = ReadScreen();
			return Screen;
		}

		private string ReadScreen()
		{
			var text = new StringBuilder();
			string line;
			while ((line = process.StandardOutput.ReadLine()) != null && line != "#ready")
				text.AppendLine(line);
			// A null line means output ended before "#ready", so the device stopped.
			if (line == null)
				throw new InvalidOperationException("The device stopped:\n" + text);
			return text.ToString();
		}

		public void Dispose()
		{
			try
			{
				process.StandardInput.WriteLine("quit");
				process.StandardInput.Close();
				// Waits up to 10 seconds after "quit", then kills the process tree.
				if (!process.WaitForExit(10000))
					process.Kill(true);
			}
			catch (InvalidOperationException)
			{
			}
			process.Dispose();
		}
	}
}
