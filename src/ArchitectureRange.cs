/*
 * Immutable VersionCandidate that holds a name, a version and an optional processor architecture,
 * all set once by the constructor.
 */
using System;
using System.Runtime.InteropServices;

sealed class ArchitectureRange : VersionCandidate
{
    public ArchitectureRange(string name, Version version, Architecture? architecture)
    {
        Name = name;
        Version = version;
        Architecture = architecture;
    }

    public string Name { get; }

    public Version Version { get; }

    public Architecture? Architecture { get; }
}
