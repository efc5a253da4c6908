using System.IO;

/// <summary>
/// A stream whose read, write and seek go through <see cref="Read2"/>, <see cref="Write2"/> and
/// <see cref="Seek2"/>, the origin of a seek given as a number (0 begin, 1 current, 2 end).
/// </summary>
abstract class StreamAdapter : Stream
{
	public abstract int Read2(byte[] buffer, int offset, int count);

	public abstract void Write2(byte[] buffer, int offset, int count);

	public abstract long Seek2(long offset, int origin);

	public sealed override int Read(byte[] buffer, int offset, int count)
	{
		return Read2(buffer, offset, count);
	}

	public sealed override void Write(byte[] buffer, int offset, int count)
	{
		Write2(buffer, offset, count);
	}

	public sealed override long Seek(long offset, SeekOrigin origin)
	{
		return Seek2(offset, (int)origin);
	}
}
