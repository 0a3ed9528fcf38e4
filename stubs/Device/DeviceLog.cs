// Stand-in for the phone (the Android host): the device log (logcat, the app's console output, commands, warnings, crashes) in a file.
using System;
using System.IO;
using System.Text;

namespace Mellatra.Device
{
	/// <summary>
	/// A log file under the data folder. The app's console output and logcat go here instead of standard output,
	/// which carries only screens; with verbose on, everything is copied to standard error too.
	/// </summary>
	internal sealed class DeviceLog : TextWriter
	{
		private readonly object gate = new object();
		private readonly StreamWriter file;
		private readonly TextWriter echo;

		public DeviceLog(string path, TextWriter echo)
		{
			file = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), new UTF8Encoding(false)) { AutoFlush = true };
			this.echo = echo;
		}

		public override Encoding Encoding => Encoding.UTF8;

		/// <summary>One line of the device's own, with the time.</summary>
		public void Note(string line) => WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);

		public override void Write(char value)
		{
			lock (gate)
			{
				file.Write(value);
				echo?.Write(value);
			}
		}

		public override void Write(char[] buffer, int index, int count)
		{
			lock (gate)
			{
				file.Write(buffer, index, count);
				echo?.Write(buffer, index, count);
			}
		}

		public override void WriteLine(string value)
		{
			lock (gate)
			{
				file.WriteLine(value);
				echo?.WriteLine(value);
				echo?.Flush();
			}
		}

		public override void Flush()
		{
			lock (gate)
			{
				file.Flush();
				echo?.Flush();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				lock (gate)
					file.Dispose();
			base.Dispose(disposing);
		}
	}
}
