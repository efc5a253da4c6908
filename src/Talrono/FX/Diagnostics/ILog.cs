using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// Defines a log that takes the events of a program.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Gets or sets the log name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Determines whether events of the specified type are enabled.
        /// </summary>
        bool IsEnabled(TraceEventType eventType);

        /// <summary>
        /// Logs an event with a message, its format arguments and an exception (each may be null).
        /// </summary>
        void Event(TraceEventType eventType, string message, object[] details, Exception exception);

        /// <summary>
        /// Asynchronously logs an event with a message, its format arguments and an exception.
        /// </summary>
        Task EventAsync(TraceEventType eventType, string message, object[] details, Exception exception, CancellationToken cancellationToken);

        /// <summary>
        /// Flushes the log.
        /// </summary>
        void Flush();

        /// <summary>
        /// Asynchronously flushes the log.
        /// </summary>
        Task FlushAsync(CancellationToken cancellationToken);
    }
}
