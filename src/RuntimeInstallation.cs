/*
 * Describes one runtime installation, chosen by a platform and an execution kind. The constructor
 * picks a RuntimeLocator subclass for the platform and asks it once for the install path, which
 * callers may later replace. Registry presence is checked under HKEY_LOCAL_MACHINE by appending a
 * fixed suffix to that path and requiring that the stored installation directory exists. Running
 * processes are matched by the locator's process name and, where the module can be read, by major
 * and minor product version. The probe and finder helpers are created on first request and then
 * reused.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

sealed class RuntimeInstallation
{
    public RuntimeInstallation(ComponentState platform, ExecutionState kind)
    {
        m_Platform = platform;
        // The kind must be set before the switch, because each locator is built from GetKind().
        SetKind(kind);

        switch (m_Platform)
        {
            case ComponentState.Runtime:
                m_Runtime = new RuntimeLocator(GetKind());
                break;
            case ComponentState.DotNet:
                m_Runtime = new DotNetLocator(GetKind());
                break;
            case ComponentState.Registry:
                m_Runtime = new RegistrySettings(GetKind());
                break;
            case ComponentState.SpecialRuntime:
                m_Runtime = new SpecialRuntimeLocator(GetKind());
                break;
            case ComponentState.Fixed:
                m_Runtime = new FixedSettings(GetKind());
                break;
            case ComponentState.Platform:
                m_Runtime = new PlatformTraits(GetKind());
                break;
            case ComponentState.Value:
                m_Runtime = new ValueSettings(GetKind());
                break;
            default:
                // Any platform value not listed, including integers cast to the enum, ends
                // construction here.
                throw new NotImplementedException(TextTable.GetString(1291583832));
        }

        // Computed once. Afterwards only SetInstallPath changes it.
        m_InstallPath = m_Runtime.BuildPath();
    }

    readonly ComponentState m_Platform;
    ExecutionState m_Kind;
    readonly RuntimeLocator m_Runtime;
    string m_InstallPath;
    RegistryKeyManager? m_Probe;
    RegistryInstaller? m_Finder;

    public ComponentState GetPlatform() => m_Platform;

    public ExecutionState GetKind() => m_Kind;

    void SetKind(ExecutionState kind) => m_Kind = kind;

    /// <summary>
    /// Relies on the enum's numeric order: a kind counts as supported when its value is at least
    /// Secondary's.
    /// </summary>
    public bool IsSupportedKind() => GetKind() >= ExecutionState.Secondary;

    internal RuntimeLocator GetRuntime() => m_Runtime;

    public string GetInstallPath() => m_InstallPath;

    public void SetInstallPath(string path) => m_InstallPath = path;

    /// <summary>
    /// Built on the first call and cached for the life of this object; GetFinder below follows the
    /// same pattern.
    /// </summary>
    public RegistryKeyManager GetProbe()
    {
        if (m_Probe == null)
            m_Probe = new RegistryKeyManager(this);
        return m_Probe;
    }

    public RegistryInstaller GetFinder()
    {
        if (m_Finder == null)
            m_Finder = new RegistryInstaller(this);
        return m_Finder;
    }

    public bool IsInstalledInRegistry()
    {
        // The install path serves as a key path relative to HKEY_LOCAL_MACHINE, opened read-only.
        string keyName = GetInstallPath() + TextTable.GetString(1291583634);
        using var subKey = Registry.LocalMachine.OpenSubKey(keyName, writable: false);
        if (subKey == null)
            return false;

        var installDir = subKey.GetValue("InstallationDirectory") as string;
        if (string.IsNullOrEmpty(installDir))
            return false;

        // A registry value that points at a missing folder counts as not installed.
        if (!Directory.Exists(installDir))
            return false;

        return true;
    }

    public bool IsProcessRunning(bool session)
    {
        int? sessionIdOpt = null;
        // When restricted to the session, only processes in the caller's own session are
        // considered.
        if (session)
            sessionIdOpt = Process.GetCurrentProcess().SessionId;

        foreach (var process in Process.GetProcessesByName(GetProcessName()))
        {
            if (sessionIdOpt.HasValue && process.SessionId != sessionIdOpt.Value)
                continue;

            // If MainModule can't be read (for example, another user's process), the exception is
            // swallowed and the process still counts as a match.
            try
            {
                var versionInfo = process.MainModule!.FileVersionInfo;
                // Example: with the base locator (major 8, rank 0), a process whose file reports
                // product version 8.1 is skipped.
                if (versionInfo.ProductMajorPart != GetRuntime().GetMajorVersion() ||
                    versionInfo.ProductMinorPart != GetRuntime().GetDefaultRank())
                {
                    continue;
                }
            }
            catch (Exception)
            {
            }

            return true;
        }

        return false;
    }

    public string GetProcessName() => m_Runtime.GetProcessName();
}
