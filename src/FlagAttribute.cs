using System;

/// <summary>
/// Marks the default nullability of the type uses inside a class, struct, method or delegate
/// (0 oblivious, 1 not null, 2 may be null), in the manner of the compiler's nullable metadata.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
sealed class FlagAttribute : Attribute
{
	public readonly byte Flag;

	public FlagAttribute(byte value)
	{
		Flag = value;
	}
}
