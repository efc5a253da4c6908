using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using Talrono.FX;
using Talrono.FX.Diagnostics;

/// <summary>
/// Represents a non-operational log sink.
/// </summary>
sealed class NullLogSink : ILogSink
{
    /// <summary>
    /// Public, unlike the other singletons, so extra instances can be made; Instance is the shared
    /// one.
    /// </summary>
    public NullLogSink()
    {
    }

    /// <summary>
    /// A non-operational log sink that doesn't do anything on its method calls.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly ILogSink Instance = new NullLogSink();

    public void EmitEvent(ILog source, LogEvent logEvent)
    {
    }

    public Task EmitEventAsync(ILog source, LogEvent logEvent, CancellationToken cancellationToken)
    {
        // A completed task is returned so callers can await without a null check.
        return Empty.Task;
    }

    public void Flush()
    {
    }

    public Task FlushAsync(CancellationToken cancellationToken)
    {
        return Empty.Task;
    }
}
