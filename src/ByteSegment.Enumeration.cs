/*
 * Lazily yields segment bytes from a relative start index through Length, offset into Buffer.
 */
using System;
using System.Collections.Generic;

readonly partial struct ByteSegment : IEquatable<ByteSegment>
{
    IEnumerable<byte> Enum(int start)
    {
        for (int i = start; i < Length; ++i)
            yield return Buffer.ReadByte(Offset + i);
    }
}
