using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// Represents the base class of logs: builds the events of enabled types and hands them on.
    /// </summary>
    public abstract class LogBase : ILog
    {
        /// <summary>
        /// Gets or sets the log name.
        /// </summary>
        public abstract string Name { get; set; }

        /// <summary>
        /// Determines whether events of the specified type are enabled.
        /// </summary>
        public abstract bool IsEnabled(TraceEventType eventType);

        /// <summary>
        /// Creates the event object of an enabled event.
        /// </summary>
        protected virtual LogEvent CreateEvent(TraceEventType eventType, string message, object[] details, Exception exception)
        {
            return new LogEvent(eventType, message, details, exception);
        }

        /// <summary>
        /// Handles a created event.
        /// </summary>
        protected abstract void EventCore(LogEvent logEvent);

        /// <summary>
        /// Asynchronously handles a created event.
        /// </summary>
        protected abstract Task EventCoreAsync(LogEvent logEvent, CancellationToken cancellationToken);

        /// <summary>
        /// Logs an event; no event object is built for a type that is not enabled.
        /// </summary>
        public void Event(TraceEventType eventType, string message, object[] details, Exception exception)
        {
            if (IsEnabled(eventType))
                EventCore(CreateEvent(eventType, message, details, exception));
        }

        /// <summary>
        /// Asynchronously logs an event.
        /// </summary>
        public Task EventAsync(TraceEventType eventType, string message, object[] details, Exception exception, CancellationToken cancellationToken)
        {
            if (IsEnabled(eventType))
                return EventCoreAsync(CreateEvent(eventType, message, details, exception), cancellationToken);
            return Empty.Task;
        }

        /// <summary>
        /// Flushes the log.
        /// </summary>
        public virtual void Flush()
        {
        }

        /// <summary>
        /// Asynchronously flushes the log.
        /// </summary>
        public abstract Task FlushAsync(CancellationToken cancellationToken);
    }
}
