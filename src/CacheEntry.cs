/*
 * Marks a slice of a byte array by offset and length, with a timestamp.
 */
using System;

internal sealed class CacheEntry
{
	public byte[] bytes;

	public int offset;

	public int length;

	public DateTime timestamp;
}
