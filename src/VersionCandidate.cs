using System;
using System.Runtime.InteropServices;

/// <summary>
/// A candidate installation as the locators rank it: its name (edition), version and, where it
/// has one, architecture (ArchitectureRange, PlatformTarget).
/// </summary>
internal interface VersionCandidate
{
    string Name { get; }

    Version Version { get; }

    Architecture? Architecture { get; }
}
