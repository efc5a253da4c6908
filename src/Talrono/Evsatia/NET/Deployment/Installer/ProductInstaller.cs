/*
 * Drives install, uninstall, upgrade and rollback of the product from a verb and a scope read out
 * of the Parameters dictionary, which callers fill before calling Run. Machine scope only caches
 * the installer package and writes a registry marker, or removes that cache on uninstall; every
 * other scope walks the runtime components, registers the listed files, adjusts registry keys and
 * runs helper commands. Nearly every step catches its own exceptions and writes them to Trace, so
 * one failing step never stops the steps after it. Shared state is small: the parameter store and
 * two lazily cached values, the installer path and the excluded-file set.
 */
namespace Talrono.Evsatia.NET.Deployment.Installer;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using static System.Environment;
using Microsoft.Win32;
using Talrono.FX.Diagnostics;
using Talrono.FX.IO;
using Talrono.Evsatia.NET.Configuration.Settings;
using static Talrono.Evsatia.NET.Deployment.ProductConstants;
using Talrono.Evsatia.NET.Deployment;
using Talrono.Evsatia.NET.Ceip;
using System.Globalization;
using Architecture = System.Runtime.InteropServices.Architecture;
using System.Linq;

public sealed partial class ProductInstaller
{
    public ProductInstaller()
    {
    }

    /// <summary>
    /// Filled on the first call to GetInstallerPath and reused after that, so a later change to the
    /// installation path has no effect on it.
    /// </summary>
    string? cachedInstallerPath;

    /// <summary>
    /// Reset at the start of InstallComponents, then OR-ed with the running-process check of each
    /// component, so it ends up true if any component reported a running process.
    /// </summary>
    bool requiresReboot;

    /// <summary>
    /// Built from the PersistentComponents parameter on first use by GetExcludedFiles and never
    /// rebuilt.
    /// </summary>
    HashSet<string>? excludedFiles;

    /// <summary>
    /// Returns the same mutable store the installer reads from, so callers add the verb, scope and
    /// other parameters here before calling Run.
    /// </summary>
    public IDictionary<string, string> Parameters
    {
        get => parameterStore;
    }

    /// <summary>
    /// A missing key gives null, because TryGetValue leaves the out value at its default.
    /// </summary>
    private string? GetParameter(string key)
    {
        Parameters.TryGetValue(key, out string? value);
        return value;
    }

    /// <summary>
    /// Keys use ordinal comparison, so parameter names must match case exactly.
    /// </summary>
    readonly IDictionary<string, string> parameterStore = new Dictionary<string, string>(StringComparer.Ordinal);

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are dropped entirely from builds
    /// that don't define TRACE.
    /// </summary>
    [Conditional("TRACE")]
    private static void EnableFileTracing()
    {
        try
        {
            string traceDirectory = Path.Combine(Path.GetTempPath(), Literals.DeploymentDirectory, Literals.DeploymentTraceDirectory);
            Directory.CreateDirectory(traceDirectory);

            string trace = Path.Combine(traceDirectory, Literals.DeploymentTrace);

            var tf = new FileInfo(trace);
            // Deletes the existing trace file once it passes 1 MiB (1048576 bytes), so the log
            // starts over instead of growing without limit; if the delete fails, tracing still
            // goes to the old file.
            if (tf.Exists && tf.Length > 1048576L)
            {
                try
                {
                    tf.Delete();
                }
                catch (IOException)
                {
                    // Ignore errors.
                }
            }

            Trace.Listeners.Add(new TextWriterTraceListener(trace));
            // Auto-flush keeps the file current even if the process ends abruptly partway through
            // an action.
            Trace.AutoFlush = Debug.AutoFlush = true;
        }
        catch
        {
            // Ignore errors.
        }
    }

    public void Run()
    {
        // Start runs before the try block, so if it throws, the finally block and its Stop call
        // are never reached.
        CeipService.Start();
        try
        {
            EnableFileTracing();

            string? action = GetParameter(Literals.VerbParameter);
            // The scope may be null; the log line then shows <DEFAULT>, and the install and
            // uninstall branches treat it like any non-machine scope.
            string? scope = GetActionParameter();

            Trace.WriteLine(string.Empty);
            Trace.TraceInformation("{0}: {1} {2}, version {3}",
                DateTime.Now.ToString(CultureInfo.InvariantCulture),
                action, scope ?? "<DEFAULT>",
                typeof(ProductInstaller).Assembly.GetName().Version.ToString());

            switch (action)
            {
                case CommandLineVerb.Install:
                    {
                        // Only an exact ordinal match with the machine scope takes the cache path;
                        // any other value, null included, goes to the per-component path.
                        if (scope == Literals.MachineScope)
                            ExecuteInstall();
                        else
                            InstallComponents();
                        break;
                    }

                case CommandLineVerb.Uninstall:
                    {
                        if (scope == Literals.MachineScope)
                            ExecuteUninstall();
                        else
                            UninstallComponents();
                        break;
                    }

                case CommandLineVerb.Upgrade:
                    ExecuteUpgrade();
                    break;

                case CommandLineVerb.Rollback:
                    ExecuteRollback();
                    break;

                // A null or unrecognised verb ends up here, and the finally block still stops the
                // CEIP service before the exception propagates.
                default: throw new Exception("Unknown action.");
            }
        }
        finally
        {
            CeipService.Stop();
        }
    }

    private string GetInstallationPath() => RootSetupInstance.InstallationPath;

    private IProductSetupInstance RootSetupInstance => ProductDeploymentService.Default.RootSetupInstance;

    private string GetInstallerPath() => cachedInstallerPath ??=
        Path.Combine(GetInstallationPath(), Literals.InstallUtilityName);

    private string GetSettingsFilePath() => Path.Combine(GetInstallationPath(), Literals.SettingsFileName);

    /// <summary>
    /// Depends on the numeric order of ComponentState: anything at or above Unsupported is skipped,
    /// states from Limited up to Unsupported are applied only for supported kinds, and every lower
    /// state is always applied.
    /// </summary>
    private static bool ShouldApplyComponent(RuntimeInstallation component)
    {
        ComponentState state = component.GetPlatform();
        if (state >= ComponentState.Unsupported)
            return false;
        if (state >= ComponentState.Limited)
            return component.IsSupportedKind();
        return true;
    }

    private void ApplyComponent(RuntimeInstallation component)
    {
        try
        {
            if (ShouldApplyComponent(component))
            {
                // Writes the component-references key holding the installer path and the
                // installation path onto the component's probe.
                component.GetProbe().CreateKeyWithValues(Literals.ComponentReferences, GetInstallerPath(), null, GetInstallationPath(), RegistryCode.None);
            }

            // Runs whether or not the component was applied, so a skipped component can still set
            // the reboot flag.
            requiresReboot = requiresReboot | component.IsProcessRunning(false);
        }
        catch (Exception exception)
        {
            // Failures are logged only as warnings, and the caller's loop moves on to the next
            // component.
            string str = exception.ToString();
            Trace.TraceWarning(str);
        }
    }

    private void RemoveComponent(RuntimeInstallation component)
    {
        try
        {
            if (ShouldApplyComponent(component))
            {
                component.GetProbe().DeleteKey(Literals.ComponentReferences);
            }
        }
        catch (Exception exception)
        {
            string str = exception.ToString();
            Trace.TraceError(str);
        }
    }

    /// <summary>
    /// When installing, writes the link directory as the default value of the setup-service key,
    /// but only if that directory exists; when uninstalling, the key is always deleted, and either
    /// failure is only logged.
    /// </summary>
    private void ManageSetupService(bool install)
    {
        var locator = new RegistryLocator(RegistryTarget.Default);
        RegistryWriter writer = locator.GetAccessor();

        if (install)
        {
            string csidDir = Path.Combine(GetInstallationPath(), Literals.CsidLnkDirectory);
            if (Directory.Exists(csidDir))
            {
                try { writer.WriteDefaultValue(Literals.SetupServiceKey, csidDir); }
                catch (Exception exception)
                {
                    string str = exception.ToString();
                    Trace.TraceError(str);
                }
            }
        }
        else
        {
            try { writer.DeleteKey(Literals.SetupServiceKey); }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
            }
        }
    }

    private static void StopRunningProcesses()
    {
        OperatingSystem os = Environment.OSVersion;
        // Runs only on Windows NT with version 6.1 or later; on anything else no process is
        // touched.
        if (os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 1))
        {
            try
            {
                var processes = Process.GetProcessesByName(Literals.ProcessName);
                for (int i = 0; i < processes.Length; ++i)
                {
                    var p = processes[i];
                    try
                    {
                        // Kills only matching processes that have no main window; a process that
                        // exits or refuses in the meantime is ignored and the loop carries on.
                        if (p.MainWindowHandle == IntPtr.Zero)
                            p.Kill();
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Reports Arm64 only when the machine-level override variable equals the expected value and
    /// the detected platform lists Arm64 among its supported architectures; otherwise, including a
    /// null platform, it returns the real process architecture.
    /// </summary>
    private static Architecture GetProcessArchitecture()
    {
        var overrideValue = Environment.GetEnvironmentVariable(Literals.OverrideArchitectureEnvVar, EnvironmentVariableTarget.Machine);
        if (overrideValue == Literals.OverrideArchitectureValue)
        {
            RuntimeTarget platform = Checks.Runtime.PlatformDetector.GetPlatform();
            if (platform?.AssetInformation.SupportedArchitectures.Contains(Architecture.Arm64) == true)
                return Architecture.Arm64;
        }

        return RuntimeInformation.ProcessArchitecture;
    }

    private void RegisterFiles()
    {
        try
        {
            // Every file is offered to every options object; with no per-file try, one exception
            // ends the whole registration pass and gets logged by the outer catch.
            foreach (IInstallOptions options in EnumerateInstallOptions(true))
            {
                foreach (string filePath in EnumerateFiles())
                {
                    if (!File.Exists(filePath))
                    {
                        Trace.TraceWarning(Strings.InstallPackageDoesNotExist, filePath);
                        continue;
                    }

                    // Files default to type 3. The legacy package becomes null (not installed as a
                    // typed package) unless a previous-version parameter is present, the settings
                    // file becomes 1 only when the marker file exists, and the install utility
                    // becomes 2.
                    int? packageType = 3;

                    string fileName = Path.GetFileName(filePath);
                    if (fileName.Equals(Literals.PackageLegacyFileName, FileSystem.PathComparison) && !HasPreviousVersionParameter())
                        packageType = null;
                    else if (fileName.Equals(Literals.SettingsFileName, FileSystem.PathComparison) && HasMarkerFile())
                        packageType = 1;
                    else if (fileName.Equals(Literals.InstallUtilityName, FileSystem.PathComparison))
                        packageType = 2;

                    // The second argument is true exactly when a type was chosen, so the ignored
                    // legacy file is passed with false and a null type.
                    options.InstallAsync(filePath, packageType.HasValue, packageType, default(CancellationToken));

                    Trace.TraceInformation(Strings.InstallPackage,
                        filePath,
                        packageType?.ToString() ?? "Ignored");
                }
            }
        }
        catch (Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }

    private void UnregisterFiles()
    {
        try
        {
            foreach (IInstallOptions options in EnumerateInstallOptions(false))
            {
                // Files are removed in the reverse of their registration order, and each file has
                // its own try, so one failure doesn't stop the rest.
                foreach (string filePath in EnumerateFiles().Reverse())
                {
                    try
                    {
                        if (File.Exists(filePath))
                            options.InstallNamedAsync(filePath, default(CancellationToken));
                    }
                    catch (Exception exception)
                    {
                        Trace.TraceError(exception.ToString());
                    }
                }
            }
        }
        catch (Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }

    private static IEnumerable<RuntimeInstallation> GetComponents() => EnumerationFactory.EnumerateItems(ComponentFilter.All);

    /// <summary>
    /// Shell refresh, component keys, setup-service key and file registration all happen before
    /// running processes are stopped and the install is logged; the data folder is set up last.
    /// </summary>
    private void InstallComponents()
    {
        RefreshShellIcons();

        requiresReboot = false;
        foreach (RuntimeInstallation component in GetComponents())
            ApplyComponent(component);

        ManageSetupService(true);

        RegisterFiles();

        StopRunningProcesses();

        WriteActionLog(CommandLineVerb.Install);

        try
        {
            InitializeDataFolder();
        }
        catch (Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }

        CeipService.TrackInstall();
    }

    private void WriteActionLog(string action)
    {
        try
        {
            // The exclusion set takes the name PackageFilePathLink itself (not the parameter's
            // value) when a previous-version parameter is present, plus every excluded file;
            // HashSet order is unspecified, so the joined list may come out in any order.
            var pc = new HashSet<string>();
            if (HasPreviousVersionParameter())
                pc.Add(PackageFilePathLink);
            pc.UnionWith(GetExcludedFiles());

            string settingsFile = GetSettingsFilePath();
            var sb = new StringBuilder(Literals.CommandPrefix);
            sb.Append(action).Append(Literals.CommandSuffix);
            // With no exclusions the command is just prefix, action and suffix; otherwise a
            // quoted, separator-joined exclusion list is added, for example two entries a and b
            // giving the prefix, then a, separator, b, then a closing quote.
            if (pc.Count != 0)
            {
                sb.Append(Literals.ExclusionPrefix).Append(string.Join(Literals.ExclusionSeparator, pc)).Append(Literals.Quote);
            }
            // The command runs against the settings file path in the installation folder, not the
            // install utility that RecordCommand uses.
            ExternalCommand.ExecuteCommand(settingsFile, sb.ToString());
        }
        catch (Exception exception)
        {
            string str = exception.ToString();
            Trace.TraceError(str);
        }
    }

    private void RecordCommand(string command)
    {
        try
        {
            // Runs the install utility with the command prefix joined to the verb, quoted and
            // escaped by CommandLine.Build.
            ExternalCommand.ExecuteCommand(GetInstallerPath(), Talrono.FX.Diagnostics.CommandLine.Build(Literals.CommandPrefix + command));
        }
        catch (Exception exception)
        {
            string str = exception.ToString();
            Trace.TraceError(str);
        }
    }

    /// <summary>
    /// Undoes InstallComponents in roughly reverse order: data folder and action log first, then
    /// the setup-service key, component keys and file registrations, and finally the state file and
    /// the per-user registry values.
    /// </summary>
    private void UninstallComponents()
    {
        try
        {
            ReleaseDataFolder();
        }
        catch (Exception exception)
        {
            string str = exception.ToString();
            Trace.TraceError(str);
        }

        WriteActionLog(CommandLineVerb.Uninstall);

        PrepareUninstall();

        ManageSetupService(false);

        foreach (RuntimeInstallation component in GetComponents())
            RemoveComponent(component);

        UnregisterFiles();

        try
        {
            string stateFile = GetInstallationPath();
            stateFile = Path.Combine(stateFile, Literals.StateFileName);
            if (File.Exists(stateFile))
                File.Delete(stateFile);
        }
        catch (Exception exception)
        {
            Trace.TraceWarning(exception.ToString());
        }

        try
        {
            RemoveRegistryKeys();
        }
        catch (Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }

        CeipService.TrackUninstall();
    }

    private void RefreshShellIcons()
    {
        const int HWND_BROADCAST = 0xFFFF;
        const int WM_SETTINGCHANGE = 0x001A;

        try
        {
            // Broadcasts WM_SETTINGCHANGE to all top-level windows with the given area string,
            // waiting at most 1000 ms for each window, so a hung window can't block the install.
            NativeMethods.SendMessageTimeout(new IntPtr(HWND_BROADCAST), WM_SETTINGCHANGE, IntPtr.Zero, Literals.SettingChangeArea, 0u, 1000u, IntPtr.Zero);
        }
        catch (Exception exception)
        {
            string str = exception.ToString();
            Trace.TraceError(str);
        }
    }

    private void PrepareUninstall()
    {
    }

    /// <summary>
    /// Every caller treats a missing, empty or whitespace-only value the same way, as no previous
    /// version.
    /// </summary>
    private bool HasPreviousVersionParameter()
    {
        return !string.IsNullOrWhiteSpace(GetParameter(PackageFilePathLink));
    }

    private string? GetActionParameter()
    {
        return GetParameter(Literals.ScopeParameter);
    }

    private bool HasUserDataParameter()
    {
        return !string.IsNullOrWhiteSpace(GetParameter(Literals.RemovingParameter));
    }

    private string? GetModeParameter()
    {
        return GetParameter(ProductMsiHash);
    }

    private string GetRequiredSourcePath()
    {
        string? value = GetModeParameter();
        // A blank value counts as missing, so an empty string also triggers this exception.
        if (string.IsNullOrWhiteSpace(value))
            throw new Exception("ProductMsiHash parameter is not specified.");
        return value;
    }

    private Guid? GetOptionalProductId()
    {
        string? value = GetParameter(ProductMsiPackageCode);
        if (string.IsNullOrWhiteSpace(value))
            return null;
        // A value that is present but malformed throws FormatException from Guid.Parse rather than
        // giving null.
        return Guid.Parse(value);
    }

    /// <summary>
    /// Throws when the package code is missing; ExecuteInstall and ExecuteUninstall catch and log
    /// this.
    /// </summary>
    private Guid GetProductId()
    {
        Guid? value = GetOptionalProductId();
        if (!value.HasValue)
            throw new Exception("ProductMsiPackageCode parameter is not specified.");
        return value.Value;
    }

    private bool HasMarkerFile()
    {
        return File.Exists(Path.Combine(GetInstallationPath(), Literals.MarkerFileName));
    }

    /// <summary>
    /// The two steps are wrapped separately, so the registry marker is still attempted after
    /// caching fails.
    /// </summary>
    private void ExecuteInstall()
    {
        Trace.WriteLine("Postpone the installation...");

        try
        {
            CopyInstallerToStorage();
        }
        catch (Exception exception)
        {
            string str = exception.ToString();
            Trace.TraceError(str);
        }

        try
        {
            WriteRegistryVersion();
        }
        catch (Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }

    private void ExecuteUninstall()
    {
        Trace.WriteLine("Performing Root Setup uninstallation...");

        try
        {
            CleanupInstallFolder();
        }
        catch (Exception exception)
        {
            string str = exception.ToString();
            Trace.TraceError(str);
        }
    }

    private static string GetCommonDataFolder()
    {
        return Path.Combine(GetFolderPath(SpecialFolder.CommonApplicationData), ProductName, Literals.DeploymentDirectory);
    }

    private void CopyInstallerToStorage()
    {
        Trace.WriteLine("Performing pruning...");

        Trace.WriteLine("Is removing: " + HasUserDataParameter());
        Trace.WriteLine("Is pruning: " + HasPreviousVersionParameter());

        Trace.WriteLine("File path link: " + GetModeParameter());
        Trace.WriteLine("Product MSI package code: " + GetOptionalProductId());

        // With the removing parameter set, nothing is copied; otherwise a missing source
        // parameter, a missing source file or a missing package code each throws and ends this
        // step.
        if (!HasUserDataParameter())
        {
            string sourcePath = GetRequiredSourcePath();
            if (!File.Exists(sourcePath))
                throw new Exception("Prune installation utility is either missing or inaccessible.");

            Guid pc = GetProductId();
            string dataFolder = GetCommonDataFolder();
            EnsureSecureDirectory(dataFolder);

            // The per-product cache folder sits under the secured common data folder and is named
            // from the package GUID, so each package code gets its own copy.
            string root = Path.Combine(dataFolder, Literals.InstallerCacheDirectory, pc.ToString(Literals.ProductIdFolderFormat));
            EnsureSecureDirectory(root);

            string sourceBackup = Path.Combine(root, Path.GetFileName(sourcePath));
            // Overwrites any earlier copy, then replaces the copy's ACL with the same explicit
            // rules that the folders use.
            File.Copy(sourcePath, sourceBackup, true);
            var fileSecurity = new FileSecurity();
            ApplySecurityRules(fileSecurity);
            File.SetAccessControl(sourceBackup, fileSecurity);

            // Adds the cache folder as a source for the product with the given package code; the
            // result code is only traced and never checked.
            int exitCode = NativeMethods.MsiAddSource(pc.ToString(Literals.PackageCodeFormat), null, 0, root);
            Trace.WriteLine("Pruning process exit code: " + exitCode);
        }
    }

    private void CleanupInstallFolder()
    {
        Trace.WriteLine("Is removing: " + HasUserDataParameter());
        Trace.WriteLine("Is pruning: " + HasPreviousVersionParameter());
        Trace.WriteLine("Product MSI package code: " + GetOptionalProductId());

        // Throws when the package code is missing, before anything is deleted.
        Guid pc = GetProductId();
        string cacheFolder = Path.Combine(GetCommonDataFolder(), Literals.InstallerCacheDirectory);
        DeleteDirectoryTree(Path.Combine(cacheFolder, pc.ToString(Literals.ProductIdFolderFormat)));
        // The shared cache folder is removed only once no other product folder or file is left in
        // it; if the cache folder doesn't exist, the enumeration throws and ExecuteUninstall logs
        // it.
        if (!Directory.EnumerateFileSystemEntries(cacheFolder).Any())
            DeleteDirectoryTree(cacheFolder);
    }

    private static void DeleteDirectoryTree(string path)
    {
        if (!Directory.Exists(path))
            return;
        // Swallows only IOException, such as a locked file; access-denied errors still reach the
        // caller.
        try { Directory.Delete(path, true); }
        catch (IOException) { }
    }

    /// <summary>
    /// New directories get the ACL when they are created; existing ones get it applied over their
    /// current one.
    /// </summary>
    private static void EnsureSecureDirectory(string path)
    {
        var ds = new DirectorySecurity();
        ApplySecurityRules(ds);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path, ds);
        }
        else
        {
            Directory.SetAccessControl(path, ds);
        }
    }

    private static void ApplySecurityRules(FileSystemSecurity fss)
    {
        // Turns on protection and drops inherited rules, so only the three explicit rules added
        // below apply: read and execute for Everyone, and full control for LocalSystem and for
        // Administrators.
        fss.SetAccessRuleProtection(true, false);
        fss.AddAccessRule(
            new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.ReadAndExecute,
                AccessControlType.Allow));
        fss.AddAccessRule(
            new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                FileSystemRights.FullControl,
                AccessControlType.Allow));
        fss.AddAccessRule(
            new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                FileSystemRights.FullControl,
                AccessControlType.Allow));
    }

    /// <summary>
    /// Settings migration, the action log and the recorded command each catch their own errors, so
    /// the shortcut update runs even if any of them fails.
    /// </summary>
    private void ExecuteUpgrade()
    {
        MigrateSettings();

        WriteActionLog(CommandLineVerb.Upgrade);

        RecordCommand(CommandLineVerb.Upgrade);

        try
        {
            CreateDesktopShortcut();
        }
        catch (Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }

    /// <summary>
    /// Each of the three steps is wrapped separately, so a failure in one doesn't block the others.
    /// </summary>
    private void ExecuteRollback()
    {
        try
        {
            WriteActionLog(CommandLineVerb.Rollback);
        }
        catch (Exception exception)
        {
            string str = exception.ToString();
            Trace.TraceError(str);
        }

        try
        {
            DeleteDesktopShortcut();
        }
        catch (Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }

        try
        {
            RemoveUserRegistry();
        }
        catch (Exception exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }

    private HashSet<string> GetExcludedFiles()
    {
        if (excludedFiles is null)
        {
            string value = GetParameter(PersistentComponents) ?? string.Empty;
            // Splits on semicolons and drops empty entries, so "a.dll;;b.dll" gives {a.dll,
            // b.dll}; a missing parameter gives an empty set.
            excludedFiles = new HashSet<string>(value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.Ordinal);
        }
        return excludedFiles;
    }

    /// <summary>
    /// Inlining is disabled, so the call to ProductSettings.Migrate stays in its own method instead
    /// of being compiled into ExecuteUpgrade.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void MigrateSettings()
    {
        try
        {
            ProductSettings.Migrate();
        }
        catch (Exception exception)
        {
            var str = exception.ToString();
            Trace.TraceError(str);
        }
    }

    private string GetDesktopShortcutPath() => Path.Combine(GetFolderPath(SpecialFolder.DesktopDirectory), Literals.ShortcutFileName);

    private void CreateDesktopShortcut()
    {
        // STGM_READWRITE opens the existing link file so it can be changed and saved back.
        const int STGM_READWRITE = 2;

        string linkFilePath = GetDesktopShortcutPath();
        string description = Literals.PruneUtilityCaption;
        // A missing shortcut is created only when there is no previous-version parameter; an
        // existing shortcut is always reloaded and repointed to the current installer path and
        // caption.
        if (!File.Exists(linkFilePath))
        {
            if (!HasPreviousVersionParameter())
            {
                var sl = (NativeMethods.IShellLinkNative)new NativeMethods.ShellLink();
                sl.SetDescription(description);
                sl.SetLinkPath(GetInstallerPath());
                ((IPersistFile)sl).Save(linkFilePath, false);
            }
        }
        else
        {
            var sl = (NativeMethods.IShellLinkNative)new NativeMethods.ShellLink();
            var persistFile = (IPersistFile)sl;
            persistFile.Load(linkFilePath, STGM_READWRITE);
            sl.SetDescription(description);
            sl.SetLinkPath(GetInstallerPath());
            persistFile.Save(linkFilePath, false);
        }
    }

    private void DeleteDesktopShortcut()
    {
        // The shortcut is kept when a previous-version parameter is present and deleted only when
        // there is none.
        if (!HasPreviousVersionParameter())
        {
            string linkFilePath = GetDesktopShortcutPath();
            if (File.Exists(linkFilePath))
                File.Delete(linkFilePath);
        }
    }

    private void WriteRegistryVersion()
    {
        Trace.WriteLine("Track installation...");

        Guid productMsiPackageCode = GetProductId();
        Trace.WriteLine("Product MSI package code: " + productMsiPackageCode);

        // Opens the 32-bit view of HKLM, then the subkey made from the base path plus the
        // upper-cased formatted package code, with write access.
        using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
        using (var key = baseKey?.OpenSubKey(
            LegacyRegistryPath.AppPathsCU + productMsiPackageCode.ToString(Literals.PackageCodeFormat).ToUpperInvariant(), true))
        {
            // When the subkey doesn't exist, nothing is written and no error is raised.
            if (key is not null)
            {
                Trace.WriteLine("Setting installation marker...");
                key.SetValue(Literals.InstalledAppPathKeyName, ProductInformationService.Default.Version.ToString(3));
                Trace.WriteLine("Setting installation marker: SUCCESS.");
            }
        }
    }

    /// <summary>
    /// Cleans only the current user's hive, and nothing at all when a previous-version parameter is
    /// present.
    /// </summary>
    private void RemoveUserRegistry()
    {
        if (HasPreviousVersionParameter())
            return;

        CleanRegistryKey(Registry.CurrentUser);
    }

    private void RemoveRegistryKeys()
    {
        if (HasPreviousVersionParameter())
            return;

        // Visits each enumerated user hive and disposes each key after cleaning it; the whole step
        // is skipped when a previous-version parameter is present.
        foreach (RegistryKey hk in EnumerationHelper.EnumerateKeys(ItemSource.Users))
        {
            using (hk)
                CleanRegistryKey(hk);
        }
    }

    private void CleanRegistryKey(RegistryKey hk)
    {
        using (RegistryKey key = hk.OpenSubKey(LegacyRegistryPath.Uninstall, true))
        {
            if (key is null)
                return;

            bool @do = false;
            // The value is kept only when it is an int with bit 4 clear, e.g. 1 (1 & 4 = 0); a
            // value such as 5 (5 & 4 = 4), a value of another type, or no value at all leads to
            // the delete.
            int? systemComponent = key.GetValue("SystemComponent") as int?;
            if (systemComponent.HasValue &&
                (systemComponent.Value & 4) == 0)
            {
                @do = true;
            }

            // Passing false lets the delete succeed quietly when the value is already gone.
            if (!@do)
                key.DeleteValue("SystemComponent", false);
        }
    }

    private void InitializeDataFolder()
    {
        string dataFolder = GetDataFolder();
        // Creates the temp-based folder before the helper process is told to initialise it,
        // passing the path escaped as an argument.
        Directory.CreateDirectory(dataFolder);
        ProcessRunner.RunProcess(ReleaseCatalog.Current(), Literals.DataFolderInitPrefix + ProcessRunner.EscapeArgument(dataFolder) + Literals.DataFolderArgumentSuffix, null);
    }

    private void ReleaseDataFolder()
    {
        string dataFolder = GetDataFolder();
        // Unlike InitializeDataFolder, this doesn't create the folder first; it passes the escaped
        // path to the same helper with the release prefix.
        ProcessRunner.RunProcess(ReleaseCatalog.Current(), Literals.DataFolderReleasePrefix + ProcessRunner.EscapeArgument(dataFolder) + Literals.DataFolderArgumentSuffix, null);
    }

    /// <summary>
    /// Built from the temp path of the running process, so its location depends on the account and
    /// environment the installer runs under.
    /// </summary>
    private static string GetDataFolder() => Path.Combine(Path.GetTempPath(), Literals.DeploymentDirectory);
}
