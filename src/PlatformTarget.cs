/*
 * Wraps a setup instance as a version candidate, exposing its name, its parsed installation
 * version and a lazily detected architecture.
 */
using Talrono.FX;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

sealed partial class PlatformTarget : VersionCandidate
{
    SetupInstance m_SetupInstance;
    Version? m_Version;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    Optional<Architecture?> m_Architecture;

    public PlatformTarget(SetupInstance setupInstance)
    {
        m_SetupInstance = setupInstance;
    }

    public string Name => NormalizeName(m_SetupInstance.Name);

    static string NormalizeName(string name)
    {
        // One specific instance name is reported as 7.1.0; every other name passes through
        // unchanged.
        if (name == StringTable4.GetString(-661656067))
            return "7.1.0";
        else
            return name;
    }

    /// <summary>
    /// Parsed once and then cached. Version.Parse throws if the installation version is not a valid
    /// version string.
    /// </summary>
    public Version Version => m_Version ??= Version.Parse(m_SetupInstance.InstallationVersion);

    public Architecture? Architecture
    {
        get
        {
            // Locking on the setup instance keeps detection from running twice under concurrent
            // reads. Optional lets a null result be cached as well, which a plain nullable field
            // could not mark as already computed.
            lock (m_SetupInstance)
            {
                if (!m_Architecture.HasValue)
                {
                    var architecture = DetectArchitecture();
                    m_Architecture = architecture;
                    return architecture;
                }

                return m_Architecture.Value;
            }
        }
    }
}
