using System;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using Launch = System.Diagnostics.Process;
using Thread = System.Threading.Thread;

using Settings = SELVARIA.Deployment.Updating.Properties.Settings;

namespace SELVARIA.Deployment.Updating
{
    /// <summary>
    /// Provides updating functionality.
    /// </summary>
    public abstract class UpdateEngineBase
    {
        Settings db;

        volatile bool m_cycleIsRunning;
        bool m_inProcUpdateCheck;
        bool m_forcedUpdateCheck;
        bool m_automaticallyReenableUpdatesOnManualCheck;
        
        EventHandler m_UpdateRetreivingUIVisibilityChanged;
        bool m_UpdateRetreivingUIVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateEngineBase"/> class.
        /// </summary>
        public UpdateEngineBase()
        {
            // Default on: a manual check re-enables disabled automatic updates unless a caller
            // opts out.
            AutomaticallyReenableUpdatesOnManualCheck = true;
        }

        /// <summary>
        /// Gets a value indicating whether new version is available.
        /// </summary>
        public bool UpdateAvailable
        {
            get
            {
                EnsureSettingsLoaded();
                return db.UpdateAvailable;
            }
            protected set
            {
                EnsureSettingsLoaded();
                if (value != db.UpdateAvailable)
                {
                    db.UpdateAvailable = value;
                    db.Save();
                    // Copied to a local for the same reason; raised only when the value actually
                    // changes and after it is saved.
                    EventHandler evt = UpdateAvailabilityChanged;
                    if (evt != null)
                        evt(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when <see cref="UpdateEngineBase.UpdateAvailable"/> property value has been changed.
        /// </summary>
        public event EventHandler UpdateAvailabilityChanged;

        /// <summary>
        /// Occurs when a check for updates has been completed.
        /// </summary>
        public event EventHandler<UpdateCheckCompletedEventArgs> UpdateCheckCompleted;

        /// <summary>
        /// Raises the <see cref="UpdateEngineBase.UpdateCheckCompleted"/> event.
        /// </summary>
        protected virtual void OnUpdateCheckCompleted(UpdateCheckCompletedEventArgs e)
        {
            EventHandler<UpdateCheckCompletedEventArgs> evt = UpdateCheckCompleted;
            if (evt != null)
                evt(this, e);
        }

        #region Abstraction

        /// <summary>
        /// Retrieves updates, showing appropriate UI, and handling other related UX.
        /// </summary>
        protected abstract void RunUpdateRetreivingUI();

        /// <summary>
        /// Performs a check for updates.
        /// </summary>
        /// <returns><b>true</b> if updates are available, otherwise <b>false</b>.</returns>
        protected abstract bool HasUpdates();

        /// <summary>
        /// Returns the default timeout for remindings.
        /// </summary>
        protected virtual TimeSpan GetDefaultRemindTimeout()
        {
            // Used when the setting is missing or zero, and when updates are re-enabled.
            return TimeSpan.FromDays(7); // a week
        }

        /// <summary>
        /// Gets the product name.
        /// </summary>
        protected virtual string GetProductName()
        {
            return Application.ProductName;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Synchronized locks on this instance, so concurrent first access from the check thread
        /// and the UI thread creates a single Settings object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        void EnsureSettingsLoaded()
        {
            if (db != null)
                return;

            db = new Settings();

            // Gives the settings provider the assembly of the concrete derived type, so settings
            // are scoped to that assembly rather than this library.
            db.Context["Assembly"] = GetType().Assembly;

            bool save = false;

            // data upgrade:
            //  when update is available
            //  and user agrees to install the update
            //  then CallUpgrade is set to true
            //  and later checked on next startup after the update had been installed
            if (db.CallUpgrade)
            {
                try
                {
                    db.Upgrade();
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
                // Cleared even when Upgrade throws, so a failing upgrade is not retried on every
                // startup.
                db.CallUpgrade = false;
                db.UpdateAvailable = false;
                save = true;
            }

            DateTime now = DateTime.UtcNow;

            // The indexer test catches a missing value. MinValue means never set, and a time in
            // the future (clock moved back) would block checks until that date, so both reset to
            // now. The first check therefore waits one full interval after first run.
            if (db["LastUpdateCheckTime"] == null
                || db.LastUpdateCheckTime == DateTime.MinValue
                || db.LastUpdateCheckTime > now)
            {
                db.LastUpdateCheckTime = now;
                save = true;
            }

            // Zero is treated as unset and replaced with the default; negative values are kept
            // because they mean updates are disabled.
            if (db["RemindTimeout"] == null
                || db.RemindTimeout == TimeSpan.Zero)
            {
                db.RemindTimeout = GetDefaultRemindTimeout();
                save = true;
            }

            if (save)
                db.Save();
        }

        void DoCheckForUpdate()
        {
            Trace.TraceInformation("Checking for the new version...");
            Trace.Indent();
            try
            {
                bool hasUpdates = HasUpdates();
                if (hasUpdates)
                    Trace.TraceInformation("The new version is available.");
                else
                    Trace.TraceInformation("The new version is not available.");

                // Saved before the event is raised, so handlers of UpdateCheckCompleted already
                // see the new UpdateAvailable value.
                UpdateAvailable = hasUpdates;

                UpdateCheckCompletedEventArgs e =
                    new UpdateCheckCompletedEventArgs(hasUpdates);
                
                OnUpdateCheckCompleted(e);
                
                if (!hasUpdates)
                    return;

                // A handler that sets Handled suppresses the built-in prompt; it is only reached
                // when updates exist.
                if (e.Handled)
                    return;

                Trace.TraceInformation("Prompting the user to download updates...");
                ShowNewVersionReadyUI();
            }
            finally
            {
                Trace.Unindent();
            }
        }

        void ShowNewVersionReadyUI()
        {
            // Called on the new thread before the first form is created; failures, such as when a
            // window already exists, are ignored so the prompt still shows.
            try
            {
                // Enable visual styles
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }
            catch
            {
                // Stealth
            }

            switch (ShowNewVersionAvailableUI())
            {
                // Unknown answers and None change no settings, so the same interval applies next
                // time.
                default:
                    return;

                case NewVersionAvailableAnswer.None:
                    Trace.TraceInformation("The user elected to not update the program.");
                    return;
                
                case NewVersionAvailableAnswer.Yes:
                    // user has confirmed to start updates...
                    Trace.TraceInformation("The user elects to update the program.");
                    RetreiveUpdates();
                    break;
                
                case NewVersionAvailableAnswer.RemindInOneWeek:
                    Trace.TraceInformation("The user elected to be reminded in one week.");
                    EnsureSettingsLoaded();
                    // A fixed week, not GetDefaultRemindTimeout, so a derived default does not
                    // change this choice.
                    db.RemindTimeout = TimeSpan.FromDays(7); // a week
                    db.Save();
                    break;
                
                case NewVersionAvailableAnswer.RemindInTwoWeeks:
                    Trace.TraceInformation("The user elected to be reminded in two weeks.");
                    EnsureSettingsLoaded();
                    db.RemindTimeout = TimeSpan.FromDays(7 * 2);
                    db.Save();
                    break;
                
                case NewVersionAvailableAnswer.RemindInOneMonth:
                    Trace.TraceInformation("The user elected to be reminded in one month.");
                    EnsureSettingsLoaded();
                    // "One month" is a fixed 30 days.
                    db.RemindTimeout = TimeSpan.FromDays(30);
                    db.Save();
                    break;

                case NewVersionAvailableAnswer.NeverRemind:
                    Trace.TraceInformation("The user elected to never be reminded again about updates.");
                    // Also clears UpdateAvailable and stores a negative timeout.
                    AutomaticUpdatesEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Launches the new-version-available UI.
        /// </summary>
        protected virtual NewVersionAvailableAnswer ShowNewVersionAvailableUI()
        {
            using (UpdatePromptForm form = new UpdatePromptForm())
            {
                form.Updater = this;

                // Closing the dialog counts as a two-week reminder, not a refusal.
                if (form.ShowDialog() == DialogResult.Cancel)
                    return NewVersionAvailableAnswer.RemindInTwoWeeks;

                return form.UpdateAnswer;
            }
        }

        /// <summary>
        /// Retreives the updates.
        /// </summary>
        protected virtual void RetreiveUpdates()
        {
            RunUpdateRetreivingUI();
        }

        #endregion

        #region API

        /// <summary>
        /// Checks for updates.
        /// </summary>
        public void CheckForUpdates()
        {
            // do nothing in non-interactive environments (Mono reports every process as
            // non-interactive; there a process with an X display counts as interactive)
            if (!Environment.UserInteractive && Environment.GetEnvironmentVariable("DISPLAY") == null)
                return;

            // This test and the set below are not atomic, so two threads calling together could
            // both start a cycle; the flag only filters repeated calls.
            if (m_cycleIsRunning)
                return;
            m_cycleIsRunning = true;

            Thread thread = new Thread(ExecuteCheckForUpdates);
            // STA is required because the prompt is a Windows Forms dialog shown on this thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Priority = ThreadPriority.Lowest;
            // When checking in-process, the thread is background so it does not keep the
            // application alive on exit. Otherwise it only spawns the helper and is left as a
            // foreground thread.
            thread.IsBackground = InProcUpdateCheck;
            thread.Start();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the auto-updater process should perform checks for updates in-process.
        /// </summary>
        /// <remarks>
        /// This property is provided to facilitate debugging.
        /// </remarks>
        public bool InProcUpdateCheck
        {
            get
            {
                return m_inProcUpdateCheck;
            }
            set
            {
                m_inProcUpdateCheck = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the auto-updater process should ignore the update check timeouts.
        /// </summary>
        /// <remarks>
        /// Setting this property to <b>true</b> causes the updater to check for updates
        /// regardless of the <c>LastUpdateCheckTime</c> and <c>RemindTimeout</c> settings.
        /// The <c>LastUpdateCheckTime</c> setting will be updated.
        /// </remarks>
        public bool ForcedUpdateCheck
        {
            get
            {
                return m_forcedUpdateCheck;
            }
            set
            {
                m_forcedUpdateCheck = value;
            }
        }

        /// <summary>
        /// Checks for new version of the program, either in-process or by invoking an external check-for-updates process.
        /// </summary>
        void LaunchCheckForUpdates()
        {
            Trace.TraceInformation("Launching the updater process...");

            if (InProcUpdateCheck)
            {
                try
                {
                    DoCheckForUpdate();
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
                return;
            }

            // Step 1.
            // Gather data for spawning a new process
            // associated with the executing assembly.

            string processImage = Assembly.GetEntryAssembly().Location;

            Trace.TraceInformation("Launching a sub-process from {0}...", processImage);

            Launch updaterProcess = new Launch();

            ProcessStartInfo psi = updaterProcess.StartInfo;

            psi.CreateNoWindow = true;
            psi.UseShellExecute = false;

            psi.FileName = processImage;
            // Must match the string tested in HostingEntry exactly; the comparison is ordinal.
            psi.Arguments = "/checkforupdates-silent";

            // The helper is not awaited, and its Process object is never disposed.
            updaterProcess.Start();
        }

        /// <summary>
        /// Validates the settings and logic associated with checking whether new version of the application is available.
        /// </summary>
        void ExecuteCheckForUpdates()
        {
            try
            {
                Trace.Indent();
                Trace.TraceInformation("Started a new-version check thread");

                EnsureSettingsLoaded();

                // Step 2.
                // read the setting for the remind timeout,
                // if it has been changed to a negative value,
                // we cancel further updates

                TimeSpan timeout = db.RemindTimeout;
                Trace.TraceInformation("The \"Remind Timeout\" setting is: {0}", timeout);

                // A negative timeout is the "updates disabled" marker written by
                // AutomaticUpdatesEnabled. Zero is caught here too, though EnsureSettingsLoaded
                // normally replaces it with the default.
                if (timeout <= TimeSpan.Zero)
                {
                    Trace.TraceInformation("Because the value is negative, the automatic update checks are not running.");
                    return;
                }

                Trace.TraceInformation("Last Update Check Time: {0:r} UTC", db.LastUpdateCheckTime);

                if (ForcedUpdateCheck)
                {
                    Trace.TraceInformation("Skipping interval computation to force the update check...");
                    timeout = TimeSpan.Zero;
                }

                // Step 3.
                // if user wants to get reminded about updates,
                // we look at the last check time and how long ago
                // it happened

                DateTime now = DateTime.UtcNow;

                // A forced check sets timeout to zero, so this is always true. Example: last check
                // 3 days ago with a 7-day timeout gives 3 < 7, so nothing happens until day 7.
                if (now - db.LastUpdateCheckTime >= timeout)
                {
                    Trace.TraceInformation("Updating the \"Last Update Check Time\" setting...");
                    // The check time is saved before the check runs, so a crash or a hung helper
                    // does not cause a retry on every startup; the next attempt waits a full
                    // interval.
                    db.LastUpdateCheckTime = now;
                    db.Save();

                    // Step 4.
                    // initiate checking new version of the application

                    LaunchCheckForUpdates();
                }
                else
                {
                    Trace.TraceInformation("Not checking for updates because timeout has not expired.");
                }
            }
            catch (Exception e)
            {
                try
                {
                    Trace.TraceError(e.ToString());
                }
                catch
                {
                    ; // stealth
                }
            }
            finally
            {
                // Cleared only when the cycle ends, so CheckForUpdates calls made while it runs
                // are dropped instead of queued. In the out-of-process path this happens as soon
                // as the helper starts, not when it finishes.
                m_cycleIsRunning = false;
                
                try
                {
                    Trace.Unindent();
                }
                catch
                {
                    ; // stealth
                }
            }
        }

        /// <summary>
        /// Invalidates the current settings cache.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void InvalidateSettingsCache()
        {
            // The next EnsureSettingsLoaded builds a fresh Settings, reloading values that another
            // process, such as the helper, may have saved.
            db = null;
        }

        /// <summary>
        /// Gets or sets a value indicating whether automatic updates are enabled.
        /// </summary>
        public bool AutomaticUpdatesEnabled
        {
            get
            {
                EnsureSettingsLoaded();
                return db.RemindTimeout >= TimeSpan.Zero;
            }
            set
            {
                EnsureSettingsLoaded();

                // Disabling always clears UpdateAvailable, even if already disabled, before the
                // early return below.
                if (!value)
                    UpdateAvailable = false;

                // Zero counts as enabled, matching the getter.
                bool currentValue = db.RemindTimeout >= TimeSpan.Zero;
                if (value == currentValue)
                    return;

                if (value)
                {
                    db.RemindTimeout = GetDefaultRemindTimeout();
                }
                else
                {
                    // setting the reminder timeout to the negative value in order to disable future updates
                    db.RemindTimeout = TimeSpan.FromHours(-1);
                }

                db.Save();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether automatic updates shall automatically re-enabled when user
        /// initiates update check manually.
        /// </summary>
        public bool AutomaticallyReenableUpdatesOnManualCheck
        {
            get
            {
                return m_automaticallyReenableUpdatesOnManualCheck;
            }
            set
            {
                m_automaticallyReenableUpdatesOnManualCheck = value;
            }
        }

        /// <summary>
        /// Manually retrieves the updates.
        /// </summary>
        public void ShowUpdateRetreivingUI()
        {
            // A manual check can re-enable updates turned off with NeverRemind; this resets the
            // timeout to the default.
            if (AutomaticallyReenableUpdatesOnManualCheck)
                AutomaticUpdatesEnabled = true;

            RunUpdateRetreivingUI();
        }

        /// <summary>
        /// Occurs when <see cref="UpdateEngineBase.UpdateRetreivingUIVisible"/> property value has been changed.
        /// </summary>
        public event EventHandler UpdateRetreivingUIVisibilityChanged
        {
            add
            {
                EventHandler h = m_UpdateRetreivingUIVisibilityChanged;
                // Lock-free add and remove: retry until no other thread changed the delegate
                // between the read and the swap.
                for (; ; )
                {
                    EventHandler h2 = (EventHandler)Delegate.Combine(h, value);
                    EventHandler h3 = Interlocked.CompareExchange(ref m_UpdateRetreivingUIVisibilityChanged, h2, h);
                    if (h3 == h)
                        break;
                    h = h3;
                }
            }
            remove
            {
                EventHandler h = m_UpdateRetreivingUIVisibilityChanged;
                for (; ; )
                {
                    EventHandler h2 = (EventHandler)Delegate.Remove(h, value);
                    EventHandler h3 = Interlocked.CompareExchange(ref m_UpdateRetreivingUIVisibilityChanged, h2, h);
                    if (h3 == h)
                        break;
                    h = h3;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the update retreiving UI is visible.
        /// </summary>
        public bool UpdateRetreivingUIVisible
        {
            get
            {
                return m_UpdateRetreivingUIVisible;
            }
            protected set
            {
                if (value != m_UpdateRetreivingUIVisible)
                {
                    m_UpdateRetreivingUIVisible = value;
                    // Reads the field once so a concurrent unsubscribe cannot null it between the
                    // test and the call.
                    EventHandler evt = m_UpdateRetreivingUIVisibilityChanged;
                    if (evt != null)
                        evt(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Roles

        /// <summary>
        /// Starts the update engine.
        /// </summary>
        /// <param name="scope">The scope to start the update engine with.</param>
        public virtual void AtStart(UpdateEngineStartScope scope)
        {
            // do nothing in non-interactive environments (Mono reports every process as
            // non-interactive; there a process with an X display counts as interactive)
            if (!Environment.UserInteractive && Environment.GetEnvironmentVariable("DISPLAY") == null)
                return;

        // Bit test rather than equality, so All (-1, every bit set) runs both roles. Hosting runs
        // first: in the spawned helper it exits the process before CheckForUpdates could start
        // another cycle.
        if((scope & UpdateEngineStartScope.Hosting) != 0)
                HostingEntry();
        if((scope & UpdateEngineStartScope.CheckForUpdates) != 0)
                CheckForUpdates();
        }

        /// <summary>
        /// The entry point of the hosting updater process.
        /// </summary>
        public void HostingEntry()
        {
            string[] args = Environment.GetCommandLineArgs();
            // Exactly one argument after the executable path is needed; any other command line
            // starts the program normally.
            if (args.Length != 2)
                return;

            if (!String.Equals(args[1], "/checkforupdates-silent", StringComparison.Ordinal))
                return; // user wants to do something else

            Trace.TraceInformation("Host activation sequence has been requested...");
            try
            {
                DoCheckForUpdate();
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }

            // Our current job is done, therefore we can safely exit.
            Environment.Exit(159);
        }
        #endregion

        string productName;

        /// <summary>
        /// Gets the product name.
        /// </summary>
        public string ProductName
        {
            get
            {
                string name = productName;
                // Double-checked lazy init. The barrier makes the name fully written before other
                // threads can see it, and GetProductName runs at most once per instance.
                if (name == null)
                {
                    // Locks on this, the same monitor used by the Synchronized methods.
                    lock (this)
                    {
                        name = productName;
                        if (name == null)
                        {
                            name = GetProductName();
                            Thread.MemoryBarrier();
                            productName = name;
                        }
                    }
                }
                return name;
            }
        }
    }

    /// <summary>
    /// The answer given by user to <see cref="UpdateEngineBase.ShowNewVersionAvailableUI"/>.
    /// </summary>
    public enum NewVersionAvailableAnswer
    {
        /// <summary>
        /// No answer is given.
        /// </summary>
        None,
        /// <summary>
        /// Download the new version.
        /// </summary>
        Yes,
        /// <summary>
        /// Remind in one week.
        /// </summary>
        RemindInOneWeek,
        /// <summary>
        /// Remind in two weeks.
        /// </summary>
        RemindInTwoWeeks,
        /// <summary>
        /// Remind in one month.
        /// </summary>
        RemindInOneMonth,
        /// <summary>
        /// Don't remind about this.
        /// </summary>
        NeverRemind,
    }

    /// <summary>
    /// Specifies the scope that shall be started by <see cref="UpdateEngineBase.AtStart"/>.
    /// </summary>
    [Flags]
    public enum UpdateEngineStartScope
    {
        /// <summary>
        /// Makes the update engine start in "hosting" mode. In this mode the program acts as the updater process
        /// spawned from the main program.
        /// </summary>
        Hosting = 1,

        /// <summary>
        /// Makes the update engine start in "check for updates" mode. In this mode the update check timeouts
        /// are examined and the check for updates is started when due.
        /// </summary>
        CheckForUpdates = 2,

        /// <summary>
        /// Makes the update engine start in all aforementioned modes.
        /// </summary>
        All = -1,
    }
}
