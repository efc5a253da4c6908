using System;

/// <summary>
/// Thrown by <see cref="StreamReaderEx"/> when a position outside its data is asked for.
/// </summary>
sealed class StreamRangeException : ArgumentOutOfRangeException
{
	public StreamRangeException(string message)
		: base(null, message)
	{
	}
}
