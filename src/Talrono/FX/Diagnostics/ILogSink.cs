using System.Threading;
using System.Threading.Tasks;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// Defines a log sink: the place where logs put their events.
    /// </summary>
    public interface ILogSink
    {
        /// <summary>
        /// Emits a log event.
        /// </summary>
        void EmitEvent(ILog source, LogEvent logEvent);

        /// <summary>
        /// Asynchronously emits a log event.
        /// </summary>
        Task EmitEventAsync(ILog source, LogEvent logEvent, CancellationToken cancellationToken);

        /// <summary>
        /// Flushes the log sink.
        /// </summary>
        void Flush();

        /// <summary>
        /// Asynchronously flushes the log sink.
        /// </summary>
        Task FlushAsync(CancellationToken cancellationToken);
    }
}
