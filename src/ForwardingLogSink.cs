/*
 * A stateless LogSink that passes every emit and flush call, with its arguments unchanged, to
 * LogSink.Default, which it reads afresh on each call.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Talrono.FX.Diagnostics;

/// <summary>
/// A log sink that forwards calls to the default <see cref="LogSink.Default"/> instance.
/// </summary>
sealed partial class ForwardingLogSink : LogSink
{
    ForwardingLogSink()
    {
    }

    /// <summary>
    /// The one shared instance; the constructor is private, so instances come only from this class.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    static readonly ForwardingLogSink Instance = new ForwardingLogSink();

    public override void EmitEvent(
        ILog source,
        LogEvent logEvent)
    {
        LogSink.Default.EmitEvent(source, logEvent);
    }

    public override Task EmitEventAsync(
        ILog source,
        LogEvent logEvent,
        CancellationToken cancellationToken)
    {
        // Returns the default sink's task directly, so its faults and cancellation reach the
        // caller.
        return LogSink.Default.EmitEventAsync(source, logEvent, cancellationToken);
    }

    public override void Flush()
    {
        LogSink.Default.Flush();
    }

    public override Task FlushAsync(
        CancellationToken cancellationToken)
    {
        return LogSink.Default.FlushAsync(cancellationToken);
    }
}
