/// <summary>
/// Text buffer entry that pairs a read-only name with a changeable export flag.
/// </summary>
internal sealed class ExportEntry : ITextBuffer {
    public readonly string Name;
    public bool IsExported;
    public ExportEntry(string name, bool isExported) {
        Name = name;
        IsExported = isExported;
    }
}
