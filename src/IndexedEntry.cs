/// <summary>
/// Pairs an item with its int index in one value type.
/// </summary>
internal struct IndexedEntry
{
	public are item;

	public int index;
}
