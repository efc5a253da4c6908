using System;

/// <summary>
/// Marks the nullability of a type use, one byte for the whole type or one byte per type part
/// (0 oblivious, 1 not null, 2 may be null), in the manner of the compiler's nullable metadata.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
sealed class ByteDataAttribute : Attribute
{
	public readonly byte[] NullableFlags;

	public ByteDataAttribute(byte value)
	{
		NullableFlags = new[] { value };
	}

	public ByteDataAttribute(byte[] value)
	{
		NullableFlags = value;
	}
}
