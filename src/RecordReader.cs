/*
 * Splits a byte buffer into packets, lazily, one per record.
 */
using System;
using System.Collections.Generic;

#nullable enable

static partial class RecordReader
{
    public static IEnumerable<Packet> Read(byte[] data)
    {
        // Because this is an iterator, this check and the header errors below are thrown only when
        // enumeration starts, not when Read is called.
        if (data.Length < 4)
            throw new InvalidOperationException("Invalid fragment header.");

        var position = 0;

        ReadHeader(data, ref position, out byte a, out byte _);
        if (a != 0x04)
            yield break;

        // Trailing bytes shorter than one record header are ignored.
        while (position <= data.Length - 8)
        {
            ReadHeader(data, ref position, out byte type, out RecordKind6 kind, out int size, out int padding);

            if (size < 8)
                throw new InvalidOperationException("Invalid fragment header.");

            var code = (byte)kind;
            // Padding is honoured only for kinds 0x06 through 0x08.
            if (code < 0x06 || code > 0x08)
                padding = 0;

            // The size field counts the 8 header bytes, so size 20 with padding 2 gives dataSize
            // 12, copies 10 bytes, and advances by 12.
            var dataSize = size - 8;

            // The comparison is written as a subtraction so that a large dataSize cannot overflow
            // position + dataSize.
            if (position > data.Length - dataSize || padding > 3 || padding > dataSize)
                throw new InvalidOperationException("Invalid fragment header.");

            var dataBuffer = new byte[dataSize - padding];
            Array.Copy(data, position, dataBuffer, 0, dataBuffer.Length);

            yield return new Packet(kind, type, dataBuffer);

            position += dataSize;
        }
    }
}
