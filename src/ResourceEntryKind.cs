/// <summary>
/// The type of a debug directory entry.
/// </summary>
enum ResourceEntryKind
{
    Unknown = 0,
    Coff = 1,
    CodeView = 2,
    Reproducible = 16,
    EmbeddedPortablePdb = 17,
    PdbChecksum = 19
}
