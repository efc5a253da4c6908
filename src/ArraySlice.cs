/// <summary>
/// An array seen from an index on, without copying (<see cref="SegmentFactory"/>).
/// </summary>
readonly struct ArraySlice<T>
{
	public ArraySlice(T[] array, int index)
	{
		Array = array;
		Offset = index;
	}

	public ArraySlice(T[] array, uint index)
		: this(array, checked((int)index))
	{
	}

	public T[] Array { get; }

	public int Offset { get; }
}
