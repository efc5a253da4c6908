/// <summary>
/// Sealed EntryListBase of IdRecord items with only a parameterless constructor.
/// </summary>
internal sealed class ParameterList : EntryListBase<IdRecord> {
    public ParameterList() {
    }
}
