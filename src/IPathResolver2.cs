using System.Runtime.InteropServices;

/// <summary>
/// Gives the path of a file for an architecture, falling back to the default location
/// (ArchitecturePathResolver, ArchitectureMap); VersionedBase finds a runtime's native files
/// through it.
/// </summary>
internal interface IPathResolver2
{
    string DefaultPath { get; }

    string GetPath(string? fileName, Architecture? architecture);
}
