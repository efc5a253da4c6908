/// <summary>
/// Sealed EntryListBase of LinkRecord items that adds only a parameterless constructor.
/// </summary>
internal sealed class AttributeList : EntryListBase<LinkRecord> {
    public AttributeList() {
    }
}
