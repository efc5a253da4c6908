using System.Runtime.InteropServices;

interface IRuntimeEntry
{
    string? GetName();

    string? GetVersion(string name);

    /// <summary>
    /// A null architecture leaves the lookup architecture-independent.
    /// </summary>
    string? GetVersionFor(string name, Architecture? architecture);

    /// <summary>
    /// Null at the top of the chain; FrameworkDetection walks it until null.
    /// </summary>
    IRuntimeEntry? Parent { get; }
}
