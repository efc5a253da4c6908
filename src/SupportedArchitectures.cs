using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The directories of a framework by the architecture they serve; the null architecture stands
/// for the directory that names none.
/// </summary>
sealed class SupportedArchitectures : IPlatformLabeler
{
    public SupportedArchitectures(IReadOnlyDictionary<Architecture?, string> paths)
    {
        m_Paths = paths;
    }

    readonly IReadOnlyDictionary<Architecture?, string> m_Paths;

    public string? GetDirectory(Architecture? architecture) => m_Paths.TryGetValue(architecture, out var path) ? path : null;
}
