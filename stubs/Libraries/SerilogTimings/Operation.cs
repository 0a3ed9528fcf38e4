// Stand-in for the SerilogTimings library (not served here): a timed operation that logs its
// outcome and elapsed time through Serilog when it is completed or disposed.
using System;
using System.Diagnostics;
using System.Linq;
using Serilog;
using Serilog.Events;

namespace SerilogTimings
{
	public class Operation : IDisposable
	{
		private readonly ILogger _log;
		private readonly string _template;
		private readonly object[] _args;
		private readonly LogEventLevel _level;
		private readonly Stopwatch _watch = Stopwatch.StartNew();
		private bool _done;

		public Operation(ILogger log, string template, object[] args, LogEventLevel level = LogEventLevel.Information)
		{
			_log = log;
			_template = template;
			_args = args ?? new object[0];
			_level = level;
		}

		public void Complete()
		{
			Write("completed", null, new object[0]);
		}

		public void CompleteWithMessage(string messageTemplate, params object[] args)
		{
			Write("completed", messageTemplate, args);
		}

		public void Cancel()
		{
			_done = true;
		}

		public void Dispose()
		{
			Write("abandoned", null, new object[0]);
		}

		private void Write(string outcome, string extraTemplate, object[] extraArgs)
		{
			if (_done)
				return;
			_done = true;
			_watch.Stop();
			var level = outcome == "completed" ? _level : LogEventLevel.Warning;
			var template = _template + " {Outcome} in {Elapsed:0.0} ms" + (extraTemplate == null ? "" : " " + extraTemplate);
			var args = _args.Concat(new object[] { outcome, _watch.Elapsed.TotalMilliseconds }).Concat(extraArgs ?? new object[0]).ToArray();
			_log?.Write(level, template, args);
		}
	}
}

namespace SerilogTimings.Extensions
{
	public static class LoggerOperationExtensions
	{
		public static Operation BeginOperation(this ILogger logger, string messageTemplate, params object[] args)
		{
			return new Operation(logger, messageTemplate, args);
		}

		public static LevelledOperation OperationAt(this ILogger logger, LogEventLevel completion, LogEventLevel? abandonment = null)
		{
			// The abandonment argument is ignored, so an abandoned operation always logs at
			// Warning. SerilogTimings logs it at the given level instead.
			return new LevelledOperation(logger, completion);
		}
	}

	public class LevelledOperation
	{
		private readonly ILogger _log;
		private readonly LogEventLevel _completion;

		public LevelledOperation(ILogger log, LogEventLevel completion)
		{
			_log = log;
			_completion = completion;
		}

		public Operation Begin(string messageTemplate, params object[] args)
		{
			return new Operation(_log, messageTemplate, args, _completion);
		}
	}
}
