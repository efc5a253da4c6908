using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using Talrono.Evsatia.NET.Ceip.Properties;
using Talrono.Evsatia.NET.Ceip.Serialization;
using Talrono.Evsatia.NET.Deployment;
using Talrono.FX;
using Talrono.FX.AppModel;
using Talrono.FX.Diagnostics;
using Talrono.FX.Tuples;

namespace Talrono.Evsatia.NET.Ceip
{
    /// <summary>
    /// Provides a customer experience improvement program (CEIP) service.
    /// </summary>
    public static class CeipService
    {
        static readonly object m_SyncRoot = typeof(CeipService);

        static volatile bool m_OptInSuggestionRequested;
        static volatile bool m_WaitForNotificationProcessExit;
        static int m_StartCounter;
        static int m_UIRefCounter;
        static volatile bool m_TrackingEnabled;
        static volatile bool m_IsSessionActive;
        static string? m_Session;
        static TextWriter? m_Log;
        static string? m_LogFilePath;
        static Settings? m_Settings;
        static HashSet<string?>? m_ErrorCache;
        static HashSet<string?>? m_FeatureUsageCache;
        static HashSet<(string, string)>? m_EventId;
        static bool m_ExceptionPropagation;

        #region UI

        /// <summary>
        /// Suggests an end user to opt-in in the customer experience improvement program.
        /// <para>
        /// The suggestion UI is shown if all of the following conditions are met:
        /// </para>
        /// <para>
        /// • The user has not accepted or declined to participate in the program.
        /// </para>
        /// <para>
        /// • <see cref="Environment.UserInteractive"/> is true.
        /// </para>
        /// </summary>
        public static void SuggestOptIn()
        {
            try
            {
                if (!Started)
                    return;

                if (m_TrackingEnabled)
                    return;

                if (!Environment.UserInteractive)
                    return;

                // This flag keeps a second suggestion thread from starting while one is still
                // running. The thread clears it when it finishes.
                if (!m_OptInSuggestionRequested)
                {
                    m_OptInSuggestionRequested = true;

                    try
                    {
                        Thread thread = new Thread(OptInSuggestionThreadProc);
                        // The UI runs on its own thread, and on Windows it needs an STA apartment
                        // for dialogs.
                        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                            thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                    }
                    catch
                    {
                        // If the thread could not be started, the flag is cleared so a later call
                        // can try again.
                        m_OptInSuggestionRequested = false;

                        if (m_ExceptionPropagation)
                            throw;
                    }
                }
            }
            catch (Exception e)
            {
                // Control-flow exceptions, such as thread aborts, are always rethrown. Everything
                // else is swallowed unless EnableExceptions was called.
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        static void OptInSuggestionThreadProc(object? state)
        {
            try
            {
                // Once the user has accepted or declined, they are never asked again.
                if (GetSettings().OptInDecisionMade)
                    return;

                // Run at least 5 times before asking the opt-in question.
                if (GetSettings().OptInSuggestRunCounter < 5)
                {
                    // A negative counter, for example from corrupted settings, is clamped so the
                    // count toward the question still starts from zero.
                    if (GetSettings().OptInSuggestRunCounter < 0)
                        GetSettings().OptInSuggestRunCounter = 0;

                    // The counter is saved on every run so the count survives between processes.
                    // With the threshold of 5, the question appears on the sixth qualifying run.
                    GetSettings().OptInSuggestRunCounter++;
                    GetSettings().Save();
                }
                else
                {
                    // The counter is reset before the UI is shown. If the user closes the dialog
                    // without deciding, they are asked again only after another 5 runs.
                    GetSettings().OptInSuggestRunCounter = 0;
                    GetSettings().Save();
                    PlatformServiceLocator.Instance.Reset();
                }
            }
            catch
            {
                // Ignore: the UI infra is not an essential part of application.
                // Any error with the UI is not an indication to the parent application to fail.
            }
            finally
            {
                // Cleared in finally so that a failure in settings or the UI does not block later
                // suggestions.
                m_OptInSuggestionRequested = false;
            }
        }

        /// <summary>
        /// Shows a customer feedback UI for an end user.
        /// </summary>
        /// <param name="isNewSession">A value indicating whether to create a new CEIP session.</param>
        /// <param name="force">True to show the UI even if all dialog options are disabled.</param>
        public static void ShowCustomerFeedbackOptionsUI(bool isNewSession, bool force = false)
        {
            // The UI reference count is raised before showing and lowered in finally, so UIStarted
            // and UIStopped stay paired even if the UI throws.
            RaiseUIStarted();
            try
            {
                PlatformServiceLocator.Instance.SetState(isNewSession, force);
            }
            finally
            {
                RaiseUIStopped();
            }
        }

        #endregion

        #region User Tracking

        /// <summary>
        /// Tracks an event which signals an application install.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackInstall()
        {
            try
            {
                if (!Started)
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                var dict = new Hashtable();
                dict[StringTable.Get(-1647014836)] = StringTable.Get(-1647014822);
                Track(dict);
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Tracks an event which signals an application uninstall.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackUninstall()
        {
            try
            {
                if (!Started)
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                var dict = new Hashtable();
                dict[StringTable.Get(-1647014836)] = StringTable.Get(-1647014808);
                Track(dict);

                // Mark the process for WaitForExit from within Stop method.
                m_WaitForNotificationProcessExit = true;
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Tracks an event which signals an application failure.
        /// </summary>
        /// <param name="failure">A string that describes the application failure.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackError(string failure)
        {
            try
            {
                if (!Started)
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                var dict = new Hashtable();
                dict[StringTable.Get(-1647014836)] = StringTable.Get(-1647014792);
                dict[StringTable.Get(-1647014796)] = failure;
                Track(dict);
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Tracks an event which signals an application launch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void TrackLaunch()
        {
            try
            {
                if (!Started)
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                var dict = new Hashtable();
                dict[StringTable.Get(-1647014836)] = StringTable.Get(-1647014898);
                Track(dict);
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        #endregion

        #region Analytics

        /// <summary>
        /// Signals a CEIP service session start.
        /// <para>
        /// An analytics session incorporates all events and metrics that occur from the moment of session start to its end.
        /// </para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Start()
        {
            try
            {
                if (!IsMetadataCtorMonitored())
                    return;

                // Start and Stop are reference counted, so nested Start calls share one session.
                // Only the first increment creates it.
                if (Interlocked.Increment(ref m_StartCounter) == 1)
                {
                    try
                    {
                        InitializeSession();
                    }
                    catch
                    {
                        // If session setup throws, the count is undone so the next Start retries
                        // the setup instead of counting on a session that does not exist.
                        Interlocked.Decrement(ref m_StartCounter);
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Signals a CEIP service session end.
        /// <para>
        /// An analytics session incorporates all events and metrics that occur from the moment of session start to its end.
        /// </para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Stop()
        {
            try
            {
                // A Stop without a matching active session returns before decrementing, which
                // keeps the counter from going below zero.
                if (!Started)
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                // Only the last matching Stop ends the session. For example, after Start, Start,
                // Stop the session is still active.
                if (Interlocked.Decrement(ref m_StartCounter) == 0)
                    FinalizeSession();
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// NoInlining keeps this method and its callers as real stack frames, so the frame offsets
        /// below point at the intended caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool IsMetadataCtorMonitored()
        {
            try
            {
                // StackTrace(1) skips this method, so frame 0 is the public entry point that
                // called it and frame 1 is whoever called that entry point. Inlining anywhere in
                // that chain would shift these offsets.
                var frame = new StackTrace(1).GetFrame(1);
                var method = frame?.GetMethod();
                var declaringType = method?.DeclaringType;

                // Calls that arrive through RuntimeMethodHandle are rejected outright.
                if (declaringType == typeof(RuntimeMethodHandle))
                    return false;

                // A frame with no declaring type (for example a dynamic method) cannot be
                // attributed to an assembly, so it is rejected.
                if (declaringType == null)
                    return false;

                // The caller is judged by its assembly's public key token. An unsigned assembly
                // yields an empty token and is rejected just below.
                var publicKeyToken = declaringType.Assembly.GetName().GetPublicKeyToken();
                // Only the empty case is checked here. A null token would make the loop throw, and
                // the catch then returns false unless exceptions are enabled.
                if (publicKeyToken is { Length: 0 })
                    return false;

                // The token bytes are folded into one integer, seeded from the string table, and
                // the result must equal a second string-table value. The loop order and the
                // operators are part of that contract, so any change alters which callers are
                // accepted.
                var x = int.Parse(StringTable.Get(-1647014886), CultureInfo.InvariantCulture);

                foreach (var item in publicKeyToken)
                {
                    if ((x & 64) != 0)
                        x += 2 * x + item;
                    else if ((item & 2) != 0)
                        x += item ^ x & 165;
                    else
                        x -= 50 ^ ~(item ^ x >> 12 & 23);
                }

                // An int.Parse failure on either string-table value lands in the catch below and
                // also rejects the caller.
                if (x != int.Parse(StringTable.Get(-1647014889), CultureInfo.InvariantCulture))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;

                // Any failure in the check means "not monitored", so the public entry point
                // quietly does nothing.
                return false;
            }
        }

        /// <summary>
        /// An event emitted when CEIP service UI is started.
        /// </summary>
        public static event EventHandler? UIStarted;

        /// <summary>
        /// An event emitted when CEIP service UI is stopped.
        /// </summary>
        public static event EventHandler? UIStopped;

        static event EventHandler? SessionEnd;

        /// <summary>
        /// Signals a CEIP service UI start.
        /// </summary>
        internal static void RaiseUIStarted()
        {
            bool hasUIStarted;

            lock (m_SyncRoot)
            {
                // Only the transition from 0 to 1 raises UIStarted, so nested UI scopes produce a
                // single event.
                hasUIStarted = m_UIRefCounter == 0;
                m_UIRefCounter++;
            }

            // The event is raised outside the lock so handlers cannot deadlock against CEIP calls
            // made from other threads.
            if (hasUIStarted)
                UIStarted?.Invoke(typeof(CeipService), EventArgs.Empty);
        }

        /// <summary>
        /// Signals a CEIP service UI end.
        /// </summary>
        internal static void RaiseUIStopped()
        {
            bool wasUIStopped;

            lock (m_SyncRoot)
            {
                m_UIRefCounter--;
                // Only the transition back to 0 raises UIStopped. An unmatched stop call would
                // drive the counter negative.
                wasUIStopped = m_UIRefCounter == 0;
            }

            if (wasUIStopped)
                UIStopped?.Invoke(typeof(CeipService), EventArgs.Empty);
        }

        /// <summary>
        /// The wait-for-exit flag belongs to one session, so a new session must not inherit a
        /// request set by a previous uninstall.
        /// </summary>
        static void ResetReverseStartStopOrderingSync()
        {
            m_WaitForNotificationProcessExit = false;
        }

        static void InitializeSession()
        {
            ResetReverseStartStopOrderingSync();

            // The session id is also used as the log file name and is passed to the sender
            // process, so its format has to suit both.
            var sessionId = Guid.NewGuid().ToString(StringTable.Get(-1647014874), CultureInfo.InvariantCulture);

            lock (m_SyncRoot)
            {
                m_Session = sessionId;
                // The id is published before the session is marked active, under the lock, so
                // Track never sees an active session with no id.
                m_IsSessionActive = true;
            }
        }

        static void FinalizeSession()
        {
            // Shutdown handlers run before the log is closed, so anything they track still goes
            // into this session's log.
            SessionEnd?.Invoke(typeof(CeipService), EventArgs.Empty);

            string? sessionsFilePath;
            string? sessionId;
            bool isTrackingEnabled;
            TextWriter? sessionLog;

            lock (m_SyncRoot)
            {
                // The closing entry is written while the writer is still open.
                if (m_Log != null)
                    FlushLog();

                // The session is deactivated and all state is detached under one lock. After this
                // point, concurrent Track calls find no session and write nothing.
                m_IsSessionActive = false;

                sessionLog = m_Log;
                m_Log = null;

                sessionsFilePath = m_LogFilePath;
                m_LogFilePath = null;

                sessionId = m_Session;
                m_Session = null;

                isTrackingEnabled = m_TrackingEnabled;
                m_TrackingEnabled = false;

                // The error, feature and event caches are cleared here, so each session starts
                // with empty caches.
                m_ErrorCache = null;
                m_FeatureUsageCache = null;
                m_EventId = null;
            }

            // No writer means nothing was ever logged, for example because tracking was off from
            // the start, so there is no file to process.
            if (sessionLog != null)
            {
                // The writer must be disposed before the file is hashed or deleted, because it
                // still holds the file open.
                sessionLog.Dispose();

                // If tracking was disabled during the session, for example by an opt-out, the
                // partial log is discarded instead of sent.
                if (!isTrackingEnabled)
                {
                    // Tracking is disabled. No session processing needed.
                    try
                    {
                        File.Delete(sessionsFilePath!);
                    }
                    catch
                    {
                        // Ignore.
                    }
                    return;
                }

                // The checksum is appended before the sender starts, so the sender always sees a
                // finished file.
                EncryptLog(sessionsFilePath!);

                try
                {
                    StartNotificationProcess(sessionId!);
                }
                catch (Exception e) when (!e.IsControlFlowException())
                {
                    try
                    {
                        // If the sender could not be started, the log is deleted so unsent session
                        // files do not pile up in the temp folder.
                        File.Delete(sessionsFilePath!);
                    }
                    catch
                    {
                        // Ignore.
                    }

                    if (m_ExceptionPropagation)
                        throw;
                }
            }
        }

        static void StartNotificationProcess(string sessionId)
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                throw new PlatformNotSupportedException();

            // Run sender process in background in order to provide good application exit UX.

            IProductDeploymentService deploymentServices = ProductDeploymentService.Default;
            // A pending setup instance is preferred over the current one, so the sender comes from
            // the installation that will remain after an update.
            var executablePath = (deploymentServices.FutureSetupInstance ?? deploymentServices.CurrentSetupInstance).ResolvePath(StringTable.Get(-1647014850));

            // Trust but verify resident executables.
            if (!ProductIntegrityService.Default.VerifyExecutable(executablePath))
                return;

            using Process proc = new Process();

            var procInfo = proc.StartInfo;
            procInfo.WindowStyle = ProcessWindowStyle.Hidden;
            procInfo.CreateNoWindow = true;
            // Shell execute starts the sender without redirected streams, so this process does not
            // keep pipes open to it.
            procInfo.UseShellExecute = true;
            procInfo.FileName = executablePath;
            procInfo.Arguments = CommandLine.Build(sessionId);

            proc.Start();

            try
            {
                // Lowering priority can fail if the process has already exited; that case is
                // ignored.
                proc.PriorityClass = ProcessPriorityClass.BelowNormal;
            }
            catch
            {
                // Ignore.
            }

            // Set only by TrackUninstall. During uninstall the sender has to finish before files
            // are removed, so the call blocks until it exits.
            if (m_WaitForNotificationProcessExit)
                proc.WaitForExit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void EncryptLog(string filePath)
        {
            if (!IsMetadataCtorMonitored())
                return;

            // Compute file checksum.
            byte[] checksum;
            // The hash covers every byte written so far, including the closing entry. The trailer
            // added below is not part of it.
            using (var fileStream = File.OpenRead(filePath))
            using (HashAlgorithm uid = CeipCryptographyServices.CreateHashAlgorithm())
            {
                checksum = uid.ComputeHash(fileStream);
            }

            // Protect the checksum if possible.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                checksum = ProtectedData.Protect(checksum, Encoding.UTF8.GetBytes(StringTable.Get(-1647014700)), DataProtectionScope.CurrentUser);

            var sb = new StringBuilder(StringTable.Get(-1647014766));
            sb.Append(Convert.ToBase64String(checksum));

            // The trailer ends with its own length combined with a constant, so a reader can
            // locate the trailer and check that it is intact.
            int length = sb.Length ^ int.Parse(StringTable.Get(-1647014739), CultureInfo.InvariantCulture);
            sb.Append(length.ToString(StringTable.Get(-1647014723), CultureInfo.InvariantCulture));

            File.AppendAllText(filePath, sb.ToString());
        }

        internal static void AddShutdownHandler(EventHandler value)
        {
            SessionEnd += value;
        }

        internal static void RemoveShutdownHandler(EventHandler value)
        {
            SessionEnd -= value;
        }

        /// <summary>
        /// Gets a value that indicates whether CEIP service is started.
        /// <para>
        /// Service needs to be started before any tracking methods are called.
        /// </para>
        /// <para>
        /// Generally, this method returns <see langword="true"/> in products where CEIP is in place.
        /// If started, but CEIP is not in place, the result is also <see langword="false"/>.
        /// </para>
        /// </summary>
        public static bool Started => m_IsSessionActive;

        /// <summary>
        /// Appends a single entry to a CEIP log file.
        /// </summary>
        /// <param name="entry">A CEIP log file entry.</param>
        static void AppendLog(string entry)
        {
            // Both writer creation and writing happen under the lock, so entries from different
            // threads never interleave or create two writers.
            lock (m_SyncRoot)
            {
                // Checked again under the lock because FinalizeSession may have ended the session
                // after Track released it.
                if (!m_IsSessionActive)
                    return;

                if (m_Log == null)
                {
                    var path = GetTemporaryDirectoryPath();
                    // When the caller check fails, there is no directory and the entry is silently
                    // dropped.
                    if (string.IsNullOrEmpty(path))
                        return; // Nowhere to store the log.

                    Directory.CreateDirectory(path);
                    path = Path.Combine(path, m_Session + StringTable.Get(-1647014730));

                    m_Log = new StreamWriter(path);
                    m_LogFilePath = path;

                    // The header is written right after the file is created, so every log starts
                    // with the product and session entry. AddSessionHeader re-enters Track and
                    // AppendLog, which works because the lock is reentrant and m_Log is already
                    // set.
                    AddSessionHeader();
                }

                m_Log.WriteLine(entry);
                // Flushing after every line limits the loss to the current entry if the process
                // dies.
                m_Log.Flush(); // protect log from unexpected process terminations
            }
        }

        static void AddSessionHeader()
        {
            var dict = new Hashtable
            {
                [StringTable.Get(-1647014836)] = StringTable.Get(-1647014591)
            };

            var ai = AppInformation.For(typeof(CeipService));

            dict[StringTable.Get(-1647014563)] = ai.ProductName;
            dict[StringTable.Get(-1647014551)] = ai.ProductVersion;
            dict[StringTable.Get(-1647014554)] = m_Session;

            Track(dict);
        }

        static void FlushLog()
        {
            Track(new Hashtable
            {
                [StringTable.Get(-1647014836)] = StringTable.Get(-1647014544)
            });
        }

        static void Track(Hashtable data)
        {
            lock (m_SyncRoot)
            {
                if (!m_IsSessionActive)
                    return;

                // Opt-in is read lazily from the settings and cached for the rest of the session.
                // Only OptIn and OptOut change it mid-session.
                if (!m_TrackingEnabled)
                    m_TrackingEnabled = IsOptedIn;

                if (!m_TrackingEnabled)
                    return;
            }

            // Every entry gets a UTC timestamp as a FILETIME count. This mutates the caller's
            // hashtable.
            data[StringTable.Get(-1647014645)] = DateTime.UtcNow.ToFileTime().ToString(CultureInfo.InvariantCulture);

            // Serialization happens outside the lock. AppendLog takes the lock again and re-checks
            // that the session is still active.
            AppendLog(JsonSerializer.Serialize(data, CeipSerialization.JsonSerializerOptions));
        }

        /// <summary>
        /// NoInlining keeps the stack depth that the caller check expects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string? GetTemporaryDirectoryPath()
        {
            if (!IsMetadataCtorMonitored())
                return null;

            return Path.Combine(Path.GetTempPath(), StringTable.Get(-1647014629));
        }

        internal static Settings GetSettings()
        {
            lock (m_SyncRoot)
            {
                if (m_Settings == null)
                {
                    m_Settings = Settings.GetInstance();

                    // The upgrade runs once, when settings are first loaded. Its failures are only
                    // traced, and the flag is cleared even after a failure so it is not retried on
                    // every start.
                    if (m_Settings.CallUpgrade)
                    {
                        try
                        {
                            m_Settings.Upgrade();
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError(e.ToString());
                        }

                        m_Settings.CallUpgrade = false;

                        try
                        {
                            m_Settings.Save();
                        }
                        catch (Exception e)
                        {
                            Trace.TraceError(e.ToString());
                        }
                    }
                }

                return m_Settings;
            }
        }

        internal static void SaveSettings()
        {
            Settings? settings;

            // Only a reference taken under the lock is saved. If settings were never loaded, there
            // is nothing to save.
            lock (m_SyncRoot)
                settings = m_Settings;

            settings?.Save();
        }

        /// <summary>
        /// Gets the current CEIP service opt-in status.
        /// <para>
        /// If the property is <see langword="true"/>, a user is opted-in to participate in the CEIP program.
        /// Otherwise, it's either <see langword="false"/> or a user has not made a decision on the issue yet.
        /// </para>
        /// </summary>
        public static bool IsOptedIn => GetSettings().OptedIn;

        #endregion

        #region General Purpose Tracking

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OptIn()
        {
            try
            {
                if (!IsMetadataCtorMonitored())
                    return;

                // The previous value is captured so a launch is tracked only on a real change from
                // out to in.
                var oldOptedIn = GetSettings().OptedIn;

                GetSettings().OptInDecisionMade = true;
                GetSettings().OptedIn = true;

                SaveSettings();

                // Tracking switches on immediately for a running session. Without this, the cached
                // false from Track would persist until the next session.
                if (Started)
                    m_TrackingEnabled = true;

                // The first launch of a session is otherwise missed when the user opts in
                // mid-session, so it is recorded now.
                if (!oldOptedIn)
                    TrackLaunch();
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OptOut()
        {
            try
            {
                if (!IsMetadataCtorMonitored())
                    return;

                GetSettings().OptInDecisionMade = true;
                GetSettings().OptedIn = false;

                SaveSettings();

                // Turning tracking off makes FinalizeSession delete this session's log instead of
                // sending it.
                if (Started)
                    m_TrackingEnabled = false;
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Tracks a log message.
        /// </summary>
        /// <param name="message">Log message.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackLog(string? message)
        {
            try
            {
                // Empty or whitespace-only messages are dropped before any other work.
                if (string.IsNullOrWhiteSpace(message))
                    return;

                if (!Started)
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                var dict = new Hashtable();
                dict[StringTable.Get(-1647014836)] = StringTable.Get(-1647014608);
                dict[StringTable.Get(-1647014454)] = message;
                Track(dict);
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Tracks an object.
        /// </summary>
        /// <param name="value">Object to track.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackLogObject(object? value)
        {
            if (value == null)
                return;

            try
            {
                if (!Started)
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                // Ordinal keys keep lookups exact regardless of culture.
                var dict = new Hashtable(StringComparer.Ordinal);
                dict[StringTable.Get(-1647014836)] = StringTable.Get(-1647014440);
                dict[StringTable.Get(-1647014454)] = CeipSerialization.ToHashtable(value);
                Track(dict);
            }
            catch (Exception e) when (!e.IsControlFlowException())
            {
                // Unlike its siblings, this handler uses a filter, so control-flow exceptions pass
                // through without being caught.
                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Tracks an error the application occurred at least once in given CEIP session.
        /// </summary>
        /// <param name="message">An error message.</param>
        /// <returns><see langword="true"/> if the error was tracked at least once, or <see langword="false"/> otherwise.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TrackErrorOnce(string? message)
        {
            try
            {
                if (!Started)
                    return false;

                lock (m_SyncRoot)
                {
                    // The error cache lives for one session and is cleared in FinalizeSession. A
                    // null message is also cached, once.
                    m_ErrorCache ??= new HashSet<string?>(StringComparer.Ordinal);

                    // The message is recorded as seen before the caller check. A message rejected
                    // here is never tracked later in the same session.
                    if (!m_ErrorCache.Add(message))
                        return false;
                }

                // Returns true even when nothing was written, because the message now counts as
                // seen.
                if (!IsMetadataCtorMonitored())
                    return true;

                TrackError(message!);

                return true;
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;

                return false;
            }
        }

        static bool IsFeatureUsageTrackingEnabled()
        {
            // No privacy constrains.
            return true;
        }

        static bool IsEventTrackingEnabled()
        {
            return IsFeatureUsageTrackingEnabled();
        }

        /// <summary>
        /// Tracks an application feature usage at least once in given CEIP session.
        /// </summary>
        /// <param name="feature">Feature name.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackFeatureOnce(string? feature)
        {
            try
            {
                if (!Started)
                    return;

                if (!IsFeatureUsageTrackingEnabled())
                    return;

                lock (m_SyncRoot)
                {
                    // Feature names are deduplicated per session, because this cache is cleared
                    // in FinalizeSession.
                    m_FeatureUsageCache ??= new HashSet<string?>(StringComparer.Ordinal);

                    if (!m_FeatureUsageCache.Add(feature))
                        return;
                }

                if (!IsMetadataCtorMonitored())
                    return;

                TrackFeatureUsage(feature!);
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void TrackFeatureUsage(string feature)
        {
            try
            {
                if (!Started)
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                if (!IsFeatureUsageTrackingEnabled())
                    return;

                var dict = new Hashtable();
                dict[StringTable.Get(-1647014836)] = StringTable.Get(-1647014443);
                dict[StringTable.Get(-1647014429)] = feature;
                Track(dict);
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Tracks an event.
        /// </summary>
        /// <param name="action">Event action.</param>
        /// <param name="category">Event category.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackEvent(string action, string category)
        {
            try
            {
                if (!Started)
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                if (!IsEventTrackingEnabled())
                    return;

                var dict = new Hashtable();
                dict[StringTable.Get(-1647014836)] = StringTable.Get(-1647014402);
                dict[StringTable.Get(-1647014796)] = action;
                dict[StringTable.Get(-1647014429)] = category;
                Track(dict);
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Tracks an event at least once in given CEIP session.
        /// </summary>
        /// <param name="action">Event action.</param>
        /// <param name="category">Event category.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackEventOnce(string action, string category)
        {
            try
            {
                if (!Started)
                    return;

                if (!IsEventTrackingEnabled())
                    return;

                var eventId = (action, category);

                lock (m_SyncRoot)
                {
                    // Events are deduplicated on the (action, category) pair using ordinal
                    // comparison of both parts.
                    m_EventId ??= new HashSet<(string, string)>(ValueTupleEqualityComparer.Create<string, string>(StringComparer.Ordinal, StringComparer.Ordinal));

                    if (!m_EventId.Add(eventId))
                        return;
                }

                if (!IsMetadataCtorMonitored())
                    return;

                TrackEvent(action, category);
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Tracks a .NET exception.
        /// </summary>
        /// <param name="exception">.NET exception.</param>
        /// <param name="module">A name of the feature being tracked.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TrackException(Exception? exception, string? module = null)
        {
            try
            {
                if (!Started)
                    return;

                if (exception == null)
                    return;

                // Threads that stop due to ThreadAbortException are very common in the applications. Do not track them.
                if (exception.SelfAndInnerExceptions().Any(x => x is ThreadAbortException))
                    return;

                if (!IsMetadataCtorMonitored())
                    return;

                var stackTrace = exception.ToString();

                IEnumerable<ProductDescriptor> descriptors = LoadFailureAnalysis.WrapException(exception);

                // Product-specific parts of the stack trace are masked before the text is logged.
                stackTrace = LoadFailureAnalysis.ApplyMasks(stackTrace, descriptors);

                var dict = new Hashtable();
                dict[StringTable.Get(-1647014836)] = StringTable.Get(-1647014518);
                dict[StringTable.Get(-1647014502)] = StringTable.Get(-1647014510);
                dict[StringTable.Get(-1647014796)] = stackTrace;
                // The module field is added only when it is non-empty.
                if (!string.IsNullOrEmpty(module))
                    dict[StringTable.Get(-1647014486)] = module;
                Track(dict);
            }
            catch (Exception e)
            {
                e.RethrowControlFlowException();

                if (m_ExceptionPropagation)
                    throw;
            }
        }

        /// <summary>
        /// Enable exceptions to be rethrown inside some of the CEIP service core methods.
        /// <para>
        /// By default, all exceptions are handled and swallowed by CEIP service core methods.
        /// </para>
        /// </summary>
        public static void EnableExceptions()
        {
            // This is process-wide and cannot be turned off again. After this call, the swallowing
            // catch blocks rethrow.
            m_ExceptionPropagation = true;
        }

        #endregion
    }
}
