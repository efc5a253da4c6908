/*
 * A log that discards everything: it reports every event type as disabled, builds no events,
 * writes nothing, and completes its async calls with Empty.Task.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Talrono.FX;
using Talrono.FX.Diagnostics;

/// <summary>
/// Represents a non-operational log.
/// </summary>
sealed class NullLog : LogBase
{
    NullLog()
    {
    }

    /// <summary>
    /// A non-operational <c>null</c> log.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ILog Instance = new NullLog();

    public override string Name
    {
        get { return null; }
        // The name cannot be set: any assignment throws, and reading it always gives null.
        set { throw new InvalidOperationException(); }
    }

    protected override LogEvent CreateEvent(
        TraceEventType eventType,
        string message,
        object[] details,
        Exception exception)
    {
        // No event object is built, so every call returns null whatever its inputs.
        return null;
    }

    public override bool IsEnabled(TraceEventType eventType)
    {
        return false;
    }

    public override Task FlushAsync(CancellationToken cancellationToken)
    {
        return Empty.Task;
    }

    protected override void EventCore(LogEvent logEvent)
    {
    }

    protected override Task EventCoreAsync(LogEvent logEvent, CancellationToken cancellationToken)
    {
        return Empty.Task;
    }
}
