/*
 * Schedules and runs a self-update check for an interactive desktop application. CheckForUpdates
 * starts a low-priority STA thread that loads the persisted settings. Once RemindTimeout has
 * passed since LastUpdateCheckTime, that thread relaunches the entry executable with the check
 * argument. In that child process, AtStart reaches HostingEntry, which asks HasUpdates, shows the
 * prompt form, acts on the answer and then exits the process. Both processes share state only
 * through the settings that EnsureSettings loads on first use; a negative RemindTimeout means
 * automatic updates are off, and zero is treated as unset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using SELVARIA.Configuration;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using SELVARIA.Deployment.Updating.Properties;

namespace SELVARIA.Deployment.Updating
{
    public partial class UpdateEngine
    {
        /// <summary>
        /// Stays null until EnsureSettings first runs, so every member that reads it calls
        /// EnsureSettings first.
        /// </summary>
        Properties.Settings settings;
        /// <summary>
        /// Set by CheckForUpdates before the management thread starts and cleared in that thread's
        /// finally block, so a second call while a check is running returns without starting
        /// another thread.
        /// </summary>
        volatile bool managementThreadIsRunning;

        /// <summary>
        /// Synchronized locks on the instance, so the management thread and UI callers cannot both
        /// create and initialise the settings object.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void EnsureSettings()
        {
            if (settings!=null)
                return;
            settings = new Properties.Settings();
            // Puts this type's assembly into the settings context under the SettingsKeyAttribute
            // key before any value is read.
            settings.Context["SettingsKeyAttribute"] =
                GetType().Assembly;
            bool queueSave = false;
            // upgrade between assembly versions, if requested
            if (settings.CallUpgrade)
            {
                try
                {
                    settings.Upgrade();
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                }
                settings.CallUpgrade = false;
                queueSave = true;
            }
            DateTime utcNow = DateTime.UtcNow;
            // A missing, MinValue or future timestamp is reset to now. A future value would make
            // the elapsed time negative and hold off checks, and resetting means the first
            // automatic check comes one full RemindTimeout after first run.
            if (settings[nameof(Properties.Settings.LastUpdateCheckTime)] == null ||
                settings.LastUpdateCheckTime == DateTime.MinValue ||
                settings.LastUpdateCheckTime > utcNow)
            {
                settings.LastUpdateCheckTime = utcNow;
                queueSave = true;
            }

            // Only zero or missing counts as unset; a negative value is kept because it marks
            // updates as disabled.
            if (settings[nameof(Properties.Settings.RemindTimeout)] == null ||
                settings.RemindTimeout == TimeSpan.Zero)
            {
                settings.RemindTimeout = GetDefaultRemindTimeout();
                queueSave = true;
            }

            // The save sits in a finally block so a thread abort cannot interrupt it halfway.
            if (queueSave)
                try { } finally { settings.Save(); }
        }

        /// <summary>
        /// Used for fresh settings and whenever automatic updates are re-enabled; override it to
        /// change the seven-day interval.
        /// </summary>
        protected virtual TimeSpan GetDefaultRemindTimeout()
        {
            return TimeSpan.FromDays(7);
        }

        public void CheckForUpdates()
        {
            // A non-interactive session has no desktop to show the prompt on.
            if (!Environment.UserInteractive)
                return;
            if (managementThreadIsRunning)
                return;

            managementThreadIsRunning = true;
            // Thread needs to be STA for showing forms.
            var thread = new Thread(CheckForUpdatesThreadEntry);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Priority = ThreadPriority.Lowest;
            thread.Start();
        }

        public void HostingEntry()
        {
            // Index 0 holds the executable path, so exactly two entries means the only argument is
            // the check argument that RunCheckThread passes.
            string[] commandLine = Environment.GetCommandLineArgs();
            if (commandLine.Length != 2)
                return;
            if (!commandLine[1].Equals(UpdateEngineConstants.CheckArgument, StringComparison.Ordinal))
                return;
            Trace.TraceInformation("Creating update-checking UI");
            try
            {
                OnHostingEntry();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
            // Exits even when the UI threw, so the check process never goes on into normal
            // application startup.
            Environment.Exit(159);
        }

        void OnHostingEntry()
        {
            // Enabling XP visual styles
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Trace.TraceInformation("Updates found online; bringing up update UI");
            Trace.Indent();
            try
            {
                bool mandatory;
                // The mandatory flag is only logged here; it does not change which choices are
                // offered.
                if (!HasUpdates(out mandatory))
                {
                    Trace.TraceInformation("...No updates actually found; we are done");
                    return;
                }
                Trace.TraceInformation("...Update is {0}; prompting user if they want to update", mandatory);
                Trace.TraceInformation("...\tIf they say yes, we will immediately update and restart", mandatory);
                var result = ShowNewVersionAvailableUI();
                switch (result)
                {
                    // None leaves the settings alone, so the next check comes one current timeout
                    // after the time the parent already stamped.
                    case NewVersionAvailableAnswer.None:
                        Trace.TraceInformation("...User elected to retry check again later; will do so.");
                        return;
                    case NewVersionAvailableAnswer.Yes:
                        Trace.TraceInformation("...User said yes, retrieving update.");
                        RetreiveUpdates();
                        return;
                    case NewVersionAvailableAnswer.RemindInOneWeek:
                        Trace.TraceInformation("...User said remind in one week");
                        // The new interval counts from LastUpdateCheckTime, which the parent set
                        // when it launched this check.
                        EnsureSettings();
                        settings.RemindTimeout = TimeSpan.FromDays(7);
                        settings.Save();
                        break;
                    case NewVersionAvailableAnswer.RemindInOneMonth:
                        Trace.TraceInformation("...User said remind in one month");
                        EnsureSettings();
                        settings.RemindTimeout = TimeSpan.FromDays(30);
                        settings.Save();
                        break;
                    case NewVersionAvailableAnswer.NeverRemind:
                        Trace.TraceInformation("...User said never remind; disabling updates");
                        // Goes through the property setter, which stores a negative timeout and
                        // saves it.
                        AutomaticUpdatesEnabled = false;
                        break;
                }
            }
            finally
            {
                Trace.Unindent();
            }
        }

        /// <summary>
        /// Shows a modal form with a back-reference to this engine and returns the Answer it holds
        /// once closed; the form is disposed even if ShowDialog throws.
        /// </summary>
        protected virtual NewVersionAvailableAnswer ShowNewVersionAvailableUI()
        {
            var frm = new NewVersionAvailableForm();
            try
            {
                frm.Engine = this;
                frm.ShowDialog();
                return frm.Answer;
            }
            finally
            {
                frm.Dispose();
            }
        }

        /// <summary>
        /// By default this opens the same retrieval UI as a manual check.
        /// </summary>
        protected virtual void RetreiveUpdates()
        {
            RunUpdateRetreivingUI();
        }

        /// <summary>
        /// Starts the entry executable again with no window and does not wait for it; the child
        /// handles the argument in HostingEntry.
        /// </summary>
        void RunCheckThread()
        {
            Trace.TraceInformation("Running checker thread");
            string ourEntry = Assembly.GetEntryAssembly().Location;
            Trace.TraceInformation("                        Running '{0}'", ourEntry);
            var p = new Process();
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.FileName = ourEntry;
            p.StartInfo.Arguments = UpdateEngineConstants.CheckArgument;
            p.Start();
        }

        /// <summary>
        /// Body of the management thread; every path ends by clearing the running flag.
        /// </summary>
        void CheckForUpdatesThreadEntry()
        {
            try
            {
                Trace.Indent();
                Trace.TraceInformation("Update checker management thread starting");
                EnsureSettings();
                var remindTimeout = settings.RemindTimeout;
                Trace.TraceInformation("Automatic updates timeout: {0}", remindTimeout);
                // A negative timeout means disabled, so no check is scheduled.
                if (remindTimeout > TimeSpan.Zero)
                {
                    Trace.TraceInformation("Last update check (UTC): {0}", settings.LastUpdateCheckTime);
                    // For example, a check eight days ago with a seven-day timeout gives 8 >= 7
                    // and launches; a check six days ago waits.
                    if (DateTime.UtcNow - settings.LastUpdateCheckTime >= remindTimeout)
                    {
                        Trace.TraceInformation("Automatic timeout reached, running check...");
                        try { }
                        finally
                        {
                            // The timestamp is saved before the child is launched, so a child that
                            // fails does not cause a fresh check on every start.
                            settings.LastUpdateCheckTime = DateTime.UtcNow;
                            settings.Save();
                        }
                        RunCheckThread();
                    }
                    else
                    {
                        Trace.TraceInformation("Timeout not reached yet; aborting");
                    }
                }
                else
                {
                    Trace.TraceInformation("Automatic updates appear to be disabled");
                }
            }
            catch (Exception ex)
            {
                // Logging is guarded as well, because an exception escaping a thread's entry
                // method ends the process.
                try
                {
                    Trace.TraceError(ex.ToString());
                }
                catch { }
            }
            finally
            {
                managementThreadIsRunning = false;
                try { Trace.Unindent(); }
                catch { }
            }
        }

        /// <summary>
        /// The enabled state lives in the sign of RemindTimeout: zero or more is enabled, negative
        /// is disabled. Enabling restores the default interval and so drops any one-month choice;
        /// disabling stores minus one hour. Setting the current value does nothing and does not
        /// save.
        /// </summary>
        public bool AutomaticUpdatesEnabled
        {
            get
            {
                EnsureSettings();
                return settings.RemindTimeout >= TimeSpan.Zero;
            }
            set
            {
                EnsureSettings();
                bool current = settings.RemindTimeout >= TimeSpan.Zero;
                if (value == current)
                    return;
                if (value)
                    settings.RemindTimeout = GetDefaultRemindTimeout();
                else
                    settings.RemindTimeout = TimeSpan.FromHours(-1);
                settings.Save();
            }
        }
        /// <summary>
        /// Kept in memory only and never persisted.
        /// </summary>
        bool automaticallyReenableUpdatesOnManualCheck;

        public bool AutomaticallyReenableUpdatesOnManualCheck
        {
            get { return automaticallyReenableUpdatesOnManualCheck; }
            set { automaticallyReenableUpdatesOnManualCheck = value; }
        }

        /// <summary>
        /// Manual entry point; it can switch automatic checks back on before opening the retrieval
        /// UI.
        /// </summary>
        public void ShowUpdateRetreivingUI()
        {
            if (AutomaticallyReenableUpdatesOnManualCheck)
            {
                AutomaticUpdatesEnabled = true;
            }
            RunUpdateRetreivingUI();
        }

        public delegate void UIVisibilityEventHandler();
        UIVisibilityEventHandler updateRetreivingUIShown;

        /// <summary>
        /// Lock-free accessors: each pass combines a snapshot with the handler and publishes it
        /// only if the field still holds that snapshot, otherwise it retries with the newer value.
        /// Concurrent adds and removes therefore never lose one another's handlers.
        /// </summary>
        public event UIVisibilityEventHandler UpdateRetreivingUIShown
        {
            add
            {
                UIVisibilityEventHandler eh = updateRetreivingUIShown;
                UIVisibilityEventHandler snapshot;
                do
                {
                    snapshot = eh;
                    UIVisibilityEventHandler newEH = (UIVisibilityEventHandler)Delegate.Combine(snapshot, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref updateRetreivingUIShown, newEH, snapshot);
                }
                while (eh != snapshot);
            }
            remove
            {
                UIVisibilityEventHandler eh = updateRetreivingUIShown;
                UIVisibilityEventHandler snapshot;
                do
                {
                    snapshot = eh;
                    UIVisibilityEventHandler rmEH = (UIVisibilityEventHandler)Delegate.Remove(snapshot, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref updateRetreivingUIShown, rmEH, snapshot);
                }
                while (eh != snapshot);
            }
        }

        UIVisibilityEventHandler updateRetreivingUIHidden;

        /// <summary>
        /// Uses the same compare-and-swap loop as UpdateRetreivingUIShown.
        /// </summary>
        public event UIVisibilityEventHandler UpdateRetreivingUIHidden
        {
            add
            {
                UIVisibilityEventHandler eh = updateRetreivingUIHidden;
                UIVisibilityEventHandler snapshot;
                do
                {
                    snapshot = eh;
                    UIVisibilityEventHandler newEH = (UIVisibilityEventHandler)Delegate.Combine(snapshot, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref updateRetreivingUIHidden, newEH, snapshot);
                }
                while (eh != snapshot);
            }
            remove
            {
                UIVisibilityEventHandler eh = updateRetreivingUIHidden;
                UIVisibilityEventHandler snapshot;
                do
                {
                    snapshot = eh;
                    UIVisibilityEventHandler rmEH = (UIVisibilityEventHandler)Delegate.Remove(snapshot, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref updateRetreivingUIHidden, rmEH, snapshot);
                }
                while (eh != snapshot);
            }
        }

        /// <summary>
        /// Changed only by the two On methods below.
        /// </summary>
        bool updateRetreivingUIVisible;

        public bool UpdateRetreivingUIVisible
        {
            get { return updateRetreivingUIVisible; }
        }

        void SetUpdateRetreivingUIVisible(bool newValue)
        {
            updateRetreivingUIVisible = newValue;
        }

        protected virtual void OnUpdateRetreivingUIShown()
        {
            // Visibility is set before handlers run, so they already see the new state.
            SetUpdateRetreivingUIVisible(true);
            if (updateRetreivingUIShown != null)
                updateRetreivingUIShown();
        }

        protected virtual void OnUpdateRetreivingUIHidden()
        {
            SetUpdateRetreivingUIVisible(false);
            if (updateRetreivingUIHidden != null)
                updateRetreivingUIHidden();
        }

        /// <summary>
        /// Call once at startup. In a check child, HostingEntry exits the process and
        /// CheckForUpdates is never reached; in a normal run, HostingEntry returns and background
        /// scheduling starts.
        /// </summary>
        public virtual void AtStart()
        {
            if (!Environment.UserInteractive)
                return;
            HostingEntry();
            CheckForUpdates();
        }

        string productName;

        public string ProductName
        {
            // Double-checked locking on the instance computes the name once; the barrier keeps the
            // computation ordered before the field is published.
            get {
                if (productName == null)
                {
                    lock (this)
                    {
                        if (productName == null)
                        {
                            String temp = GetProductName();
                            Thread.MemoryBarrier();
                            productName = temp;
                        }
                    }
                }
                return productName;
            }
        }

        /// <summary>
        /// By default reads the product name from Windows Forms.
        /// </summary>
        protected virtual string GetProductName()
        {
            return System.Windows.Forms.Application.ProductName;
        }
    }
}
