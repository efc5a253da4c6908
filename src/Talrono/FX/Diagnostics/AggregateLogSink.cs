using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

using Talrono.FX.Diagnostics;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// A log sink that aggregates multiple log sinks.
    /// </summary>
    public sealed class AggregateLogSink : ILogSink
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateLogSink"/> class.
        /// </summary>
        /// <param name="sinks">Log sinks to aggregate.</param>
        public AggregateLogSink(IEnumerable<ILogSink> sinks)
        {
            // Null is rejected here; null entries inside the sequence are not checked, and a null
            // entry is skipped silently by the emit and flush loops because the resulting
            // exception is caught.
            if (sinks == null)
                throw new ArgumentNullException("sinks");

            // Snapshot the sequence once so later changes to the source collection, or a lazy
            // query, cannot alter which sinks receive events.
            m_Sinks = sinks.ToArray();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AggregateLogSink"/> class.
        /// </summary>
        /// <param name="sinks">Log sinks to aggregate.</param>
        public AggregateLogSink(params ILogSink[] sinks)
        {
            if (sinks == null)
                throw new ArgumentNullException("sinks");

            // Copy the caller's array so changes to it after construction do not reach this sink;
            // an empty array gives a sink that does nothing.
            m_Sinks = (ILogSink[])sinks.Clone();
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly ILogSink[] m_Sinks;

        /// <summary>
        /// Emits a log event.
        /// </summary>
        /// <param name="source">A source log.</param>
        /// <param name="logEvent">A log event.</param>
        public void EmitEvent(ILog source, LogEvent logEvent)
        {
            // Sinks are called in order; a throwing sink is skipped and the remaining sinks still
            // receive the event.
            foreach (var sink in m_Sinks)
            {
                try
                {
                    sink.EmitEvent(source, logEvent);
                }
                catch
                {
                    // Fault isolation.
                }
            }
        }

        /// <summary>
        /// Asynchronously emits a log event.
        /// </summary>
        /// <param name="source">A source log.</param>
        /// <param name="logEvent">A log event.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        public async Task EmitEventAsync(ILog source, LogEvent logEvent, CancellationToken cancellationToken)
        {
            foreach (var sink in m_Sinks)
            {
                try
                {
                    // Sinks are awaited one after another, so a slow sink delays the ones after
                    // it; cancellation raised by a sink is also swallowed and the loop continues.
                    await sink.EmitEventAsync(source, logEvent, cancellationToken).ConfigureAwait(false);
                }
                catch
                {
                    // Fault isolation.
                }
            }
        }

        /// <summary>
        /// Flushes a log sink.
        /// </summary>
        public void Flush()
        {
            // Every sink is flushed even when an earlier one throws.
            foreach (var sink in m_Sinks)
            {
                try
                {
                    sink.Flush();
                }
                catch
                {
                    // Fault isolation.
                }
            }
        }

        /// <summary>
        /// Asynchronously flushes a log sink.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        public async Task FlushAsync(CancellationToken cancellationToken)
        {
            foreach (var sink in m_Sinks)
            {
                try
                {
                    await sink.FlushAsync(cancellationToken).ConfigureAwait(false);
                }
                catch
                {
                    // Fault isolation.
                }
            }
        }

        /// <summary>
        /// Disposes the log sink.
        /// </summary>
        public void Dispose()
        {
            // Only sinks implementing IDisposable are disposed, and a failure in one does not stop
            // disposal of the rest.
            foreach (var sink in m_Sinks)
            {
                var disposableSink = sink as IDisposable;
                if (disposableSink != null)
                {
                    try
                    {
                        disposableSink.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
