/// <summary>
/// Buffers characters from a TextReader in a fixed-size circular array so callers can look ahead
/// before consuming them. Peek(offset) reads only as many characters as needed to reach that offset
/// and returns '\0' once the reader is exhausted. Discard(length) consumes characters by moving the
/// start index forward with wraparound, without copying. Offsets must stay below the capacity given
/// to the constructor, and AtEnd turns true only after the reader has run dry and every buffered
/// character has been discarded.
/// </summary>
internal sealed class LookaheadReader : ILookahead
{
	private readonly System.IO.TextReader reader;
	private readonly char[] buffer;
	private int start;
	private int count;
	private bool endReached;
	public LookaheadReader(System.IO.TextReader reader, int capacity)
	{
		if (reader == null)
		{
			throw new System.ArgumentNullException(StringTable4.Get(-661665984));
		}
		if (capacity < 1)
		{
			throw new System.ArgumentOutOfRangeException(StringTable4.Get(-661665955), StringTable4.Get(-661665942));
		}
		this.reader = reader;
		buffer = new char[capacity];
	}
	public bool AtEnd
	{
		get
		{
			if (endReached)
			{
				return count == 0;
			}
			return false;
		}
	}
	/// <summary>
	/// One subtraction is enough because start and offset are each below the capacity, so their sum
	/// is below twice the capacity. With capacity 4, start 3 and offset 2 the sum is 5, which maps
	/// to index 1.
	/// </summary>
	private int ToBufferIndex(int offset)
	{
		int index = start + offset;
		if (index >= buffer.Length)
		{
			index -= buffer.Length;
		}
		return index;
	}
	public char Peek(int offset)
	{
		if (offset < 0 || offset >= buffer.Length)
		{
			throw new System.ArgumentOutOfRangeException(StringTable4.Get(-661666035), StringTable4.Get(-661666022));
		}
		FillTo(offset);
		if (offset < count)
		{
			return buffer[ToBufferIndex(offset)];
		}
		return '\0';
	}
	public void FillTo(int offset)
	{
		while (offset >= count)
		{
			int next = reader.Read();
			if (next >= 0)
			{
				int index = ToBufferIndex(count);
				buffer[index] = (char)next;
				count++;
				continue;
			}
			endReached = true;
			break;
		}
	}
	public void Discard(int length)
	{
		if (length < 1 || length > count)
		{
			throw new System.ArgumentOutOfRangeException(StringTable4.Get(-661665828), StringTable4.Get(-661665815));
		}
		start = ToBufferIndex(length);
		count -= length;
	}
}
