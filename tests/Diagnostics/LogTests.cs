using System;
using System.Collections.Generic;
using System.Diagnostics;
using Talrono.FX.Diagnostics;
using Xunit;

public class LogTests
{
	sealed class ListSink : LogSink
	{
		public readonly List<string> Lines = new List<string>();

		public override void EmitEvent(ILog source, LogEvent logEvent) =>
			Lines.Add(source.Name + " " + logEvent.EventType + ": " + string.Format(logEvent.Message, logEvent.Details ?? new object[0]) +
				(logEvent.Exception == null ? "" : " " + logEvent.Exception.Message));
	}

	sealed class FailingSink : LogSink
	{
		public override void EmitEvent(ILog source, LogEvent logEvent) => throw new InvalidOperationException();
	}

	[Fact]
	public void ALogWritesItsEnabledMessagesToEverySinkThatWorks()
	{
		var sink = new ListSink();
		var log = new Log { Name = "job", Sink = new AggregateLogSink(new FailingSink(), sink), Levels = SourceLevels.Warning };

		log.Event(TraceEventType.Warning, "{0} of {1}", new object[] { 2, 3 }, null);
		log.Event(TraceEventType.Information, "dropped", null, null);
		log.Event(TraceEventType.Error, "failed:", null, new InvalidOperationException("stop"));

		Assert.Equal(new[] { "job Warning: 2 of 3", "job Error: failed: stop" }, sink.Lines);
	}

	[Fact]
	public void TheDefaultLogFollowsTheDefaultSinkAndTheNullLogTakesNothing()
	{
		var sink = new ListSink();
		ILogSink before = LogSink.Default;
		try
		{
			Assert.False(Log.Default.IsEnabled(TraceEventType.Critical));

			LogSink.Default = sink;
			Log.Default.Event(TraceEventType.Critical, "now", null, null);
			Log.Null.Event(TraceEventType.Critical, "never", null, null);

			Assert.Equal(new[] { " Critical: now" }, sink.Lines);
		}
		finally
		{
			LogSink.Default = before;
		}
	}
}
