// Stand-in for the SerilogMetrics library (not served here): timed operations and a meter that
// counts marks over time and writes its rate through Serilog.
using System;
using System.Diagnostics;
using Serilog;
using Serilog.Events;
using SerilogTimings;

namespace SerilogMetrics
{
	public enum TimeUnit
	{
		Second,
		Seconds = Second,
		Minute,
		Hour,
		Day
	}

	public class MeterMeasure : IDisposable
	{
		private readonly ILogger _log;
		private readonly string _name;
		private readonly string _counterName;
		private readonly TimeUnit _rateUnit;
		private readonly LogEventLevel _level;
		private readonly string _template;
		private readonly Stopwatch _watch = Stopwatch.StartNew();
		private long _count;

		public MeterMeasure(ILogger log, string name, string counterName, TimeUnit rateUnit, LogEventLevel level, string template)
		{
			_log = log;
			_name = name;
			_counterName = counterName;
			_rateUnit = rateUnit;
			_level = level;
			_template = template ?? "{MeterName} {CounterValue} {CounterName}, avg rate {MeanRate:0.0#}";
		}

		public void Mark(long value = 1)
		{
			_count += value;
		}

		public double MeanRate
		{
			get
			{
				double seconds = Math.Max(_watch.Elapsed.TotalSeconds, 0.001);
				switch (_rateUnit)
				{
					case TimeUnit.Minute: return _count / (seconds / 60);
					case TimeUnit.Hour: return _count / (seconds / 3600);
					case TimeUnit.Day: return _count / (seconds / 86400);
					default: return _count / seconds;
				}
			}
		}

		public void Write()
		{
			// The one- and five-minute rates are reported as the mean rate over the measure's life.
			_log?.Write(_level, _template, _name, _count, MeanRate, MeanRate, MeanRate, _counterName);
		}

		public void Dispose()
		{
			Write();
		}
	}

	public static class LoggerMetricsExtensions
	{
		public static MeterMeasure MeterOperation(this ILogger logger, string name, string counterName = "operation(s)",
			TimeUnit rateUnit = TimeUnit.Second, LogEventLevel level = LogEventLevel.Information, string template = null)
		{
			return new MeterMeasure(logger, name, counterName, rateUnit, level, template);
		}
	}
}

namespace Serilog
{
	public static class LoggerTimedOperationExtensions
	{
		public static IDisposable BeginTimedOperation(this ILogger logger, string identifier, string description = null,
			LogEventLevel level = LogEventLevel.Information)
		{
			// SerilogTimings' Operation writes only when it completes, so this stub logs a single
			// message at the end, while SerilogMetrics' own BeginTimedOperation also writes one as
			// the operation begins.
			var operation = new Operation(logger, "{TimedOperationId} {TimedOperationDescription}", new object[] { identifier, description }, level);
			return new TimedOperation(operation);
		}

		private sealed class TimedOperation : IDisposable
		{
			private readonly Operation _operation;

			public TimedOperation(Operation operation)
			{
				_operation = operation;
			}

			public void Dispose()
			{
				_operation.Complete();
			}
		}
	}
}
