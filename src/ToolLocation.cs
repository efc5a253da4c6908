/*
 * An install root defined by a normalized path, a locator string and probe flags; relative paths
 * are combined onto the normalized root.
 */
using System;
using System.Diagnostics;

sealed class ToolLocation : IInstallRoot
{
    readonly string m_Locator;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly NormalizedPath m_Path;

    readonly ProbeFlags m_Flags;

    public ToolLocation(String path, String locator, ProbeFlags flags)
    {
        m_Locator = locator;
        m_Path = new NormalizedPath(path);
        m_Flags = flags;
    }

    public string GetFileSystemProvider() => m_Path.GetPath();

    public string GetLocator() => m_Locator;

    /// <summary>
    /// ExecutableResolver passes the locator here to get the directory it compares link locations
    /// against.
    /// </summary>
    public string GetRelativePath(string path) => m_Path.Combine(path);

    public ProbeFlags GetProbeFlags() => m_Flags;
}
