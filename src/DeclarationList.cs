/// <summary>
/// Sealed CollectionBase2 of SortableEntry2 items with only a parameterless constructor.
/// </summary>
internal sealed class DeclarationList : CollectionBase2<SortableEntry2> {
    public DeclarationList() {
    }
}
