// Stand-in for Serilog.Sinks.RollingFileAlternate (not served here): WriteTo.RollingFileAlternate(logDirectory, ...)
// writes to files in that folder that roll each day and at the size limit, by handing on to Serilog.Sinks.File.
using System;
using System.IO;
using Serilog.Configuration;
using Serilog.Events;

namespace Serilog.Sinks.RollingFileAlternate
{
	public static class RollingFileAlternateExtensions
	{
		private const string DefaultOutputTemplate =
			"{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}";
		private const long DefaultFileSizeLimitBytes = 1L * 1024 * 1024 * 1024;
		private const int DefaultRetainedFileCountLimit = 31;

		public static LoggerConfiguration RollingFileAlternate(
			this LoggerSinkConfiguration configuration,
			string logDirectory,
			LogEventLevel minimumLevel = LogEventLevel.Verbose,
			string outputTemplate = DefaultOutputTemplate,
			IFormatProvider formatProvider = null,
			long? fileSizeLimitBytes = DefaultFileSizeLimitBytes,
			int? retainedFileCountLimit = DefaultRetainedFileCountLimit)
		{
			if (configuration == null)
				throw new ArgumentNullException("configuration");
			if (string.IsNullOrEmpty(logDirectory))
				throw new ArgumentNullException("logDirectory");

			return configuration.File(
				Path.Combine(logDirectory, "log-.txt"),
				restrictedToMinimumLevel: minimumLevel,
				outputTemplate: outputTemplate ?? DefaultOutputTemplate,
				formatProvider: formatProvider,
				fileSizeLimitBytes: fileSizeLimitBytes,
				rollingInterval: RollingInterval.Day,
				rollOnFileSizeLimit: true,
				retainedFileCountLimit: retainedFileCountLimit);
		}
	}
}
