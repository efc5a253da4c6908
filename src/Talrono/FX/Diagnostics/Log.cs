using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// Represents a log that passes its events to a log sink.
    /// </summary>
    public class Log : LogBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Log"/> class.
        /// </summary>
        public Log()
        {
        }

        /// <summary>
        /// Created lazily on first read; without locking, concurrent first reads may each create a
        /// log, and the last assignment wins.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        static ILog g_Default;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string m_Name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Func<LogEvent, bool> m_EventFilter;

        /// <summary>
        /// New logs forward to the default sink unless a sink is assigned.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ILogSink m_Sink = LogSink.DefaultView;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        SourceLevels m_Levels = SourceLevels.All;

        /// <summary>
        /// Gets a non-operational log.
        /// </summary>
        public static ILog Null
        {
            get { return NullLog.Instance; }
        }

        /// <summary>
        /// Gets or sets the default log.
        /// </summary>
        public static ILog Default
        {
            // Reading before any assignment creates the log through DefaultLog.Create.
            get { return g_Default ?? (g_Default = DefaultLog.Create()); }
            // Null is rejected so Default never hands out null after an assignment.
            set { g_Default = value ?? throw new ArgumentNullException(nameof(value)); }
        }

        /// <summary>
        /// Gets or sets the log name.
        /// </summary>
        public override string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Gets or sets the log sink.
        /// </summary>
        public ILogSink Sink
        {
            get { return m_Sink; }
            // Null is rejected because emit and flush call the sink without a null check.
            set { m_Sink = value ?? throw new ArgumentNullException(nameof(value)); }
        }

        /// <summary>
        /// Gets or sets the enabled source levels.
        /// </summary>
        public SourceLevels Levels
        {
            get { return m_Levels; }
            set { m_Levels = value; }
        }

        /// <summary>
        /// Gets or sets the event filter.
        /// </summary>
        public Func<LogEvent, bool> EventFilter
        {
            get { return m_EventFilter; }
            set { m_EventFilter = value; }
        }

        /// <summary>
        /// Determines whether events of the specified type are enabled.
        /// </summary>
        /// <param name="eventType">An event type.</param>
        /// <returns><c>true</c> if events of the specified type are enabled; otherwise, <c>false</c>.</returns>
        public override bool IsEnabled(TraceEventType eventType)
        {
            // Levels is used as a bit mask: an event type passes only if its bit is set in Levels,
            // and a sink that is effectively null disables every type.
            return ((int)eventType & (int)Levels) != 0 && !LogSink.IsEffectivelyNull(Sink);
        }

        /// <summary>
        /// The level and sink check comes first; the filter runs only for enabled events, and an
        /// unset filter lets all of them through.
        /// </summary>
        bool ShouldEmit(LogEvent logEvent)
        {
            if (IsEnabled(logEvent.EventType))
                return EventFilter?.Invoke(logEvent) ?? true;
            return false;
        }

        protected override void EventCore(LogEvent logEvent)
        {
            if (ShouldEmit(logEvent))
                Sink.EmitEvent(this, logEvent);
        }

        protected override Task EventCoreAsync(LogEvent logEvent, CancellationToken cancellationToken)
        {
            if (ShouldEmit(logEvent))
                return Sink.EmitEventAsync(this, logEvent, cancellationToken);
            // Filtered-out events finish with an already completed task instead of a null task.
            return Empty.Task;
        }

        /// <summary>
        /// Flushes the log.
        /// </summary>
        public override void Flush()
        {
            // Flush ignores Levels and EventFilter and always reaches the sink.
            Sink.Flush();
        }

        /// <summary>
        /// Asynchronously flushes the log.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        public override Task FlushAsync(CancellationToken cancellationToken)
        {
            return Sink.FlushAsync(cancellationToken);
        }
    }
}
