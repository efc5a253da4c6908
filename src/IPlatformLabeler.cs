using System.Runtime.InteropServices;

/// <summary>
/// Where a found framework lies, for each architecture it is installed for.
/// </summary>
interface IPlatformLabeler
{
    /// <summary>
    /// The directory for the architecture (null: the one without an architecture), or null when
    /// there is none.
    /// </summary>
    string? GetDirectory(Architecture? architecture);
}
