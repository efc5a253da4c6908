/// <summary>
/// Sealed EntryListBase of RecordEntry items that adds only a parameterless constructor.
/// </summary>
internal sealed class AnnotationList : EntryListBase<RecordEntry> {
    public AnnotationList() {
    }
}
