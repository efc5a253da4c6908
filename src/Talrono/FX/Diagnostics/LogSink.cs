using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talrono.FX.Diagnostics
{
    /// <summary>
    /// Represents the base class of log sinks, and holds the default sink.
    /// </summary>
    public abstract class LogSink : ILogSink
    {
        static ILogSink g_Default = NullLogSink.Instance;

        /// <summary>
        /// Gets or sets the default log sink; it is the non-operational sink until the program
        /// sets one.
        /// </summary>
        public static ILogSink Default
        {
            get { return g_Default; }
            set { g_Default = value ?? throw new ArgumentNullException(nameof(value)); }
        }

        /// <summary>
        /// Gets a sink that passes every call to the <see cref="Default"/> sink of the moment.
        /// </summary>
        public static ILogSink DefaultView
        {
            get { return ForwardingLogSink.Create(); }
        }

        /// <summary>
        /// Determines whether a sink drops everything: null, the non-operational sink, or the
        /// default view while the default sink drops everything.
        /// </summary>
        public static bool IsEffectivelyNull(ILogSink sink)
        {
            if (sink == null || sink is NullLogSink)
                return true;
            if (sink is ForwardingLogSink)
                return IsEffectivelyNull(Default);
            return false;
        }

        /// <summary>
        /// Emits a log event.
        /// </summary>
        public abstract void EmitEvent(ILog source, LogEvent logEvent);

        /// <summary>
        /// Asynchronously emits a log event.
        /// </summary>
        public virtual Task EmitEventAsync(ILog source, LogEvent logEvent, CancellationToken cancellationToken)
        {
            EmitEvent(source, logEvent);
            return Empty.Task;
        }

        /// <summary>
        /// Flushes the log sink.
        /// </summary>
        public virtual void Flush()
        {
        }

        /// <summary>
        /// Asynchronously flushes the log sink.
        /// </summary>
        public virtual Task FlushAsync(CancellationToken cancellationToken)
        {
            Flush();
            return Empty.Task;
        }
    }
}
