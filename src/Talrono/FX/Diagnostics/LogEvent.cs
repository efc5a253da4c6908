using System;
using System.Diagnostics;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// Represents a log event.
    /// </summary>
    public class LogEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogEvent"/> class.
        /// </summary>
        public LogEvent(TraceEventType eventType, string message, object[] details, Exception exception)
        {
            EventType = eventType;
            Message = message;
            Details = details;
            Exception = exception;
        }

        /// <summary>
        /// Gets the event type.
        /// </summary>
        public TraceEventType EventType { get; }

        /// <summary>
        /// Gets the message, a format string when there are details.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Gets the format arguments of the message.
        /// </summary>
        public object[] Details { get; }

        /// <summary>
        /// Gets the exception of the event.
        /// </summary>
        public Exception Exception { get; }
    }
}
