using System;

/// <summary>
/// The checked additions that <see cref="IndexMath.ReadRecords"/> applies to the deltas of its
/// records.
/// </summary>
internal static partial class IndexMath
{
    /// <summary>
    /// A line plus a delta; a result below zero or past the largest line (0x1FFFFFFF) is a bad
    /// record.
    /// </summary>
    internal static int AddBoundedOffset(int value, int delta)
    {
        long result = (long)value + delta;
        if (result < 0 || result >= 0x20000000)
            throw new BadImageFormatException();
        return (int)result;
    }

    /// <summary>
    /// A value plus a delta that must fit in 16 bits.
    /// </summary>
    internal static ushort AddUShortOffset(int value, int delta)
    {
        long result = (long)value + delta;
        if (result < 0 || result > ushort.MaxValue)
            throw new BadImageFormatException();
        return (ushort)result;
    }
}
