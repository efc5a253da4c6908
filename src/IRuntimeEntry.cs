using System.Collections.Generic;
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

    /// <summary>
    /// The configuration file of the runtime and the framework version it belongs to.
    /// </summary>
    NamedVersion Configuration { get; }

    IEnumerable<Architecture> SupportedArchitectures { get; }
}
