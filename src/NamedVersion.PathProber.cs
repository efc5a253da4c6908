/*
 * Immutable PathProber holding a name and a Version exactly as given, without validation.
 */
using System;

internal sealed class NamedVersion : PathProber
{
    public NamedVersion(string name, Version version)
    {
        m_Name = name;
        m_Version = version;
    }

    readonly string m_Name;
    readonly Version m_Version;

    public string Name => m_Name;

    public Version Version => m_Version;
}
