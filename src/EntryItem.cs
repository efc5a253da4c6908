/// <summary>
/// An item of an EntryList, one node of the resource tree under the list.
/// </summary>
internal sealed class EntryItem<T> : ResourceNode
{
}
