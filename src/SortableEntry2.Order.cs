// The rest of SortableEntry2 (src/SortableEntry2.cs): the key that entries sort by.
internal sealed partial class SortableEntry2
{
  /// <summary>
  /// An entry's sort key: its order.
  /// </summary>
  static uint SortKey(SortableEntry2 entry) => entry.order;
}
