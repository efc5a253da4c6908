using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;

using Talrono.FX;

#nullable disable

/// <summary>
/// <para>
/// Provides storage for an octet string (<see cref="Byte"/>).
/// An instance of the <see cref="ByteRope"/> class is a reference type.
/// </para>
/// </summary>
/// <remarks>
/// Use this class for scenarios that require the buffering of an octet string in a lazily-grown memory buffer.
/// </remarks>
internal partial class ByteRope
{
    #region Поля

    /// <summary>
    /// The head buffer's link points at the last block of the chain, and the last block's link
    /// points at the first block; a single block links to itself.
    /// </summary>
    ByteRope link;
    /// <summary>
    /// Total number of octets stored in the blocks that come before the current block, so the total
    /// length is this plus the used length.
    /// </summary>
    int baseOffset;
    byte[] data;
    /// <summary>
    /// The high bit marks a block as shared into another buffer's chain; the low 31 bits hold the
    /// number of used octets in the current block.
    /// </summary>
    uint state;

    #endregion

    #region Конструкторы и деструкторы

    /// <summary>
    /// Initializes a new instance of the <see cref="ByteRope"/> class that is empty and has the specified initial capacity.
    /// </summary>
    /// <param name="capacity">
    /// The number of octets that the new buffer can initially store.
    /// </param>
    public ByteRope(int capacity = 256)
    {
        if (capacity < 0)
            throw new ArgumentOutOfRangeException(nameof(capacity));

        link = this;
        // Capacities below 16 are raised to 16, so a requested capacity of 0 still yields a
        // 16-octet block.
        data = new byte[Math.Max(16, capacity)];
    }

    #endregion

    #region Свойства

    ByteRope GetNextLink() => link.link;

    internal bool IsExclusive() => (state & 0x80000000u) == 0;

    int GetUsedLength() => (int)(state & 0x7FFFFFFFu);

    uint MarkShared() => state | 0x80000000u;

    Span<byte> UsedSpan => data.AsSpan(0, GetUsedLength());

    Memory<byte> UsedMemory => data.AsMemory(0, GetUsedLength());

    #endregion

    #region Методы

    /// <summary>
    /// Creates a new byte octet buffer and returns it to the caller.
    /// </summary>
    /// <param name="capacity">
    /// The number of octets that the new buffer can initially store.
    /// </param>
    /// <returns>A new byte buffer.</returns>
    protected virtual ByteRope CreateCompanion(int capacity) =>
        new ByteRope(Math.Max(data.Length, capacity));

    /// <summary>
    /// Resets the state of the byte octet buffer.
    /// </summary>
    protected virtual void ResetState() { }

    /// <summary>
    /// Releases the chained buffer blocks and keeps the storage of the first block.
    /// </summary>
    public void ReleaseAll()
    {
        if (!IsExclusive())
            ThrowInvalidState();

        // The head always writes into its own data, which is the newest block, so the oldest
        // block's storage is swapped in to keep the first octets' storage.
        var first = GetNextLink();
        if (first != this)
        {
            // Transfer byte storage from the first block of the current byte buffer.
            var oldBuffer = first.data;
            first.state = MarkShared();
            first.data = data;
            data = oldBuffer;
        }

        foreach (var node in EnumerateNodes())
        {
            if (node != this)
                node.Recycle();
        }

        // After recycling, the head is a single empty block again with zero base offset and no
        // shared bit.
        ClearLinks();
    }

    /// <summary>
    /// Releases all chained blocks and resets the state of the buffer.
    /// </summary>
    protected void ReleaseAndReset()
    {
        ReleaseAll();
        ResetState();
    }

    internal void ClearLinks()
    {
        state = 0;
        baseOffset = 0;
        link = this;
    }

    void Recycle()
    {
        ClearLinks();
        ResetState();
    }

    void ValidateState() { }

    /// <summary>
    /// The total number of octets that are currently stored in this buffer.
    /// </summary>
    public int GetTotalLength() => baseOffset + GetUsedLength();

    int GetBaseOffset() => baseOffset;

    void SetBaseOffset(int value)
    {
        baseOffset = value;
    }

    /// <summary>
    /// The number of octets that can still be stored in the current block.
    /// </summary>
    protected int GetFreeSpace() => data.Length - GetUsedLength();

    /// <summary>
    /// The current number of octets that can be stored in the current block.
    /// </summary>
    protected internal int GetCapacity() => data.Length;

    internal ChainNodeEnumerator EnumerateNodes()
    {
        if (!IsExclusive())
            ThrowInvalidState();

        return new ChainNodeEnumerator(this);
    }

    /// <summary>
    /// Enumerates the segments of octets stored in this buffer.
    /// </summary>
    public ChainNodeSpanEnumerator EnumerateSegments()
    {
        if (!IsExclusive())
            ThrowInvalidState();

        return new ChainNodeSpanEnumerator(this);
    }

    public bool TryFindSegmentAt(int position, int length, out ByteRange range) =>
        FindSegment(position, length, out range);

    public bool TryFindSegment(int position, out ByteRange range) =>
        FindSegment(position, null, out range);

    /// <summary>
    /// A null length means the range runs to the end of the segment that contains the position.
    /// </summary>
    bool FindSegment(int position, int? length, out ByteRange range)
    {
        range = default;
        if (position < 0 || position >= GetTotalLength())
            return false;

        int start = 0;
        foreach (var segment in EnumerateSegments())
        {
            int end = start + segment.GetLength();
            if (start <= position && position < end)
            {
                int skip = position - start;
                range = new ByteRange(segment.Array, segment.Offset + skip, length ?? segment.GetLength() - skip);
                return true;
            }
            start = end;
        }
        return false;
    }

    public override int GetHashCode() => GetTotalLength().GetHashCode();

    /// <summary>
    /// Determines whether the content of this buffer equals the content of the specified buffer.
    /// </summary>
    public bool ContentEquals(ByteRope other)
    {
        if (!IsExclusive())
            ThrowInvalidState();

        if ((object)this == other)
            return true;
        if (other == null)
            return false;

        if (!other.IsExclusive())
            ThrowInvalidState();

        if (GetTotalLength() != other.GetTotalLength())
            return false;

        var nodes = EnumerateNodes();
        var otherNodes = other.EnumerateNodes();
        int position = 0;
        int otherPosition = 0;
        bool hasNode = nodes.MoveNext();
        bool hasOtherNode = otherNodes.MoveNext();
        while (hasNode & hasOtherNode)
        {
            var node = nodes.Current;
            var otherNode = otherNodes.Current;
            // Compares the overlap of the two current blocks, which can have different sizes, so
            // either side may advance to its next block first.
            int count = Math.Min(node.GetUsedLength() - position, otherNode.GetUsedLength() - otherPosition);
            if (!node.data.AsSpan(position, count).SequenceEqual(otherNode.data.AsSpan(otherPosition, count)))
                return false;

            position += count;
            otherPosition += count;

            if (position == node.GetUsedLength())
            {
                hasNode = nodes.MoveNext();
                position = 0;
            }
            if (otherPosition == otherNode.GetUsedLength())
            {
                hasOtherNode = otherNodes.MoveNext();
                otherPosition = 0;
            }
        }
        // The totals are equal, so once one side runs out every octet has been compared; any
        // blocks left on the other side are empty.
        return true;
    }

    /// <summary>
    /// Returns the octets.
    /// </summary>
    /// <returns>A new array.</returns>
    public byte[] ToArray() => CopyRange(0, GetTotalLength());

    /// <summary>
    /// Returns the octets as an unsigned byte array.
    /// </summary>
    /// <param name="off">
    /// The offset in this instance at which the extracted part of the array begins.
    /// </param>
    /// <param name="count">
    /// The number of octets to extract.
    /// </param>
    public byte[] CopyRange(int off, int count)
    {
        // Throws unless off and count describe a range inside the total length.
        Guard.CheckRange(GetTotalLength(), off, count, nameof(count));

        var b = new byte[count];
        int lenc = 0;
        int pos = off;
        int clen = off + count;
        foreach (var i in EnumerateNodes())
        {
            // len is the running end position of this block; blocks that end at or before pos are
            // skipped.
            int len = lenc + i.GetUsedLength();
            if (len > pos)
            {
                var len2 = Math.Min(clen, len) - pos;
                Array.Copy(i.data, pos - lenc, b, pos - off, len2);
                pos += len2;
                if (pos == clen)
                    break;
            }
            lenc = len;
        }
        return b;
    }

    public bool TryGetContiguous(out ReadOnlyMemory<byte> memory)
    {
        // True only when the chain holds a single block, so the used memory is the whole content.
        if (link == this)
        {
            memory = UsedMemory;
            return true;
        }
        else
        {
            memory = default;
            return false;
        }
    }

    public void WriteTo(Stream stream)
    {
        if (stream == null)
            throw new ArgumentNullException(nameof(stream));

        foreach (var i in EnumerateNodes())
            stream.Write(i.data, 0, i.GetUsedLength());
    }

    /// <summary>
    /// Writes the contents of the buffer to the specified sink.
    /// </summary>
    /// <param name="writer">
    /// The sink to write the contents of the buffer.
    /// </param>
    public void WriteTo(ref ByteSink writer)
    {
        if (writer.IsNil())
            throw new ArgumentNullException(nameof(writer));

        foreach (var i in EnumerateNodes())
            writer.Write(i.UsedSpan);
    }

    public void AppendTo(ByteRope buffer)
    {
        if (buffer == null)
            throw new ArgumentNullException(nameof(buffer));

        foreach (var i in EnumerateNodes())
            buffer.Write(i.UsedSpan);
    }

    public void SpliceFrom(ByteRope item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));
        if (!item.IsExclusive() || !IsExclusive())
            ThrowInvalidState();

        if (item.GetTotalLength() == 0)
        {
            item.Recycle();
            return;
        }

        // The item's octets go in front of this buffer's current block, so only the base offset
        // grows by the item's total length.
        SetBaseOffset(GetBaseOffset() + item.GetTotalLength());
        // The item becomes a shared block inside this chain and can no longer be written through
        // or enumerated on its own.
        item.state = item.MarkShared();

        var first = GetNextLink();
        var itemFirst = item.GetNextLink();
        var last = link;
        var itemLast = item.link;

        // Links the item's chain between this buffer's older blocks and its current head block,
        // keeping the last-to-first ring closed.
        link = item;
        item.link = first != this ? first : itemFirst != item ? itemFirst : item;
        if (last != this)
            last.link = itemFirst != item ? itemFirst : item;
        if (itemLast != item)
            itemLast.link = item;

        item.ValidateState();
        ValidateState();
    }

    public void ExchangeWith(ByteRope item)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));
        if (!IsExclusive() || !item.IsExclusive())
            ThrowInvalidState();

        if (item.GetTotalLength() == 0)
        {
            item.Recycle();
            return;
        }

        // When this buffer is empty, the two buffers swap storage and used state, and the item is
        // left as a shared block with no octets.
        if (GetTotalLength() == 0)
        {
            var P1 = item.data;
            var P2 = item.state;
            item.data = data;
            item.state = state;
            data = P1;
            state = P2;
            SetBaseOffset(item.GetBaseOffset());

            if (item.link != item)
                link = item.link;

            item.state = 0x80000000u;
            item.baseOffset = GetTotalLength();
        }
        else
        {
            var C1 = item.data;
            var C2 = item.state;
            int len = item.GetBaseOffset();
            var seslc = item.GetUsedLength();
            item.data = data;
            item.state = MarkShared();
            data = C1;
            state = C2;
            // The base offset grows by the item's used length plus its base offset, the length of
            // the item's whole chain.
            SetBaseOffset(GetBaseOffset() + (item.GetUsedLength() + len));
            // Example: item base 10 and used 5, this buffer's block used 3, so the item's base
            // offset becomes 10 + 5 - 3 = 12.
            item.baseOffset = len + seslc - item.GetUsedLength();

            var nen = GetNextLink();
            var inen = item.GetNextLink();
            var S1 = link;
            var seg = item.link;
            link = seg;

            item.link = inen != item ? inen : nen != this ? nen : item;
            if (S1 != this)
                S1.link = item;
            if (seg != item)
                seg.link = nen != this ? nen : item;
        }

        ValidateState();
        item.ValidateState();
    }

    void AdvanceLength(int count)
    {
        // The caller must keep count within the free space of the current block, or the count
        // would run into the shared bit.
        state += (uint)count;
    }

    /// <summary>
    /// Ensures that the current block can store at least <paramref name="value"/> octets
    /// by moving the current block to the chain and allocating a new one.
    /// </summary>
    /// <param name="value">
    /// The minimum capacity to ensure.
    /// </param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void EnsureCapacity(int value)
    {
        if (!IsExclusive())
            ThrowInvalidState();

        // The companion has at least the current block size, so blocks never shrink as the chain
        // grows.
        var newb = CreateCompanion(Math.Max(value, 16));
        if (newb.GetCapacity() < value)
            throw new InvalidOperationException(
                string.Format(RS.EncodingBufferCouldNotBeExpanded, GetType().ToString(), nameof(newb)));

        byte[] nee = newb.data;

        // An empty exclusive block holds nothing to keep, so only the storage is swapped and no
        // block is chained.
        if (state == 0)
        {
            newb.data = data;
            data = nee;
        }
        else
        {
            // Append a new block to this buffer.
            var last = link;
            var lastn = GetNextLink();
            if (last == this)
            {
                // This buffer is a single byte buffer.
                link = newb;
            }
            else
            {
                newb.link = lastn;
                last.link = newb;
                link = newb;
            }

            // The full block's storage moves into the new node, which is placed at the end of the
            // chain, and the head keeps writing into fresh storage.
            newb.data = data;
            newb.state = MarkShared();
            newb.baseOffset = GetBaseOffset();

            data = nee;

            // The octets just moved into the chain now count in the base offset.
            SetBaseOffset(GetBaseOffset() + GetUsedLength());

            // Further ops on this buffer occur on its new memory.
            state = 0;
        }

        ValidateState();
    }

    /// <summary>
    /// Reserves the specified number of octets at the end of the buffer.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">
    /// <paramref name="count"/> is less than 0.
    /// </exception>
    public ByteRange ReserveSegment(int count)
    {
        if (count < 0)
            throw new ArgumentOutOfRangeException(nameof(count));

        int offset = ReserveOffset(count);
        // The range points into the current block's storage, which can move into the chain on
        // later writes, but it stays valid because the storage is not copied.
        return new ByteRange(data, offset, count);
    }

    int ReserveOffset(int count)
    {
        // Ensure that the buffer has enough instance to accommodate new octets.
        uint offset = state;
        // Widened to long so a large count cannot overflow the bound check; a write that does not
        // fit never splits, and starts a new block at offset 0.
        if (offset + (long)count > data.Length)
        {
            EnsureCapacity(count);
            offset = 0;
        }

        // Mark the requested amount of capacity as occupied.
        state = offset + (uint)count;

        return (int)offset;
    }

    int ReserveBytes(int count) => ReserveOffset(count);

    public void WriteRepeatedByte(byte value, int count)
    {
        if (count < 0)
            throw new ArgumentOutOfRangeException(nameof(count));
        if (!IsExclusive())
            ThrowInvalidState();

        // Fills the rest of the current block first, then puts any remainder into one new block
        // that is large enough.
        int amp = Math.Min(GetFreeSpace(), count);
        for (int i = 0; i < amp; i++)
            data[GetUsedLength() + i] = value;
        AdvanceLength(amp);

        int rem = count - amp;
        if (rem > 0)
        {
            EnsureCapacity(rem);

            for (int i = 0; i < rem; i++)
                data[i] = value;

            AdvanceLength(rem);
        }
    }

    void WriteSpan(ReadOnlySpan<byte> octets)
    {
        if (octets.IsEmpty)
            return;

        var clen = Math.Min(GetFreeSpace(), octets.Length);

        var span = octets.Slice(0, clen);
        span.CopyTo(data.AsSpan(GetUsedLength()));
        AdvanceLength(clen);

        var rem = octets.Length - clen;
        if (rem > 0)
        {
            EnsureCapacity(rem);

            span = octets.Slice(clen, rem);
            span.CopyTo(data);
            AdvanceLength(rem);
        }
    }

    /// <summary>
    /// Fills the bytes in the buffer from the specified stream.
    /// The capacity of the buffer is increased if needed.
    /// </summary>
    /// <param name="stream">
    /// A stream to fill the buffer from.
    /// </param>
    /// <param name="count">
    /// The number of bytes to read from the stream.
    /// </param>
    /// <returns>The number of bytes read from the stream.</returns>
    public int ReadFrom(Stream stream, int count)
    {
        if (stream == null)
            throw new ArgumentNullException(nameof(stream));
        if (count < 0)
            throw new ArgumentOutOfRangeException(nameof(count));
        if (count == 0)
            return 0;

        int read = 0;

        var clen = Math.Min(GetFreeSpace(), count);
        if (clen > 0)
        {
            read = StreamHelper.ReadFill(stream, new ArraySegment<byte>(data, GetUsedLength(), clen), clen, false);
            AdvanceLength(read);
            // A short read means the stream ended, so no new block is allocated.
            if (read != clen)
                return read;
        }

        var rem = count - clen;
        if (rem > 0)
        {
            EnsureCapacity(rem);

            read = StreamHelper.ReadFill(stream, new ArraySegment<byte>(data, 0, rem), rem, false);
            AdvanceLength(read);
            // The total counts both the part read into the old block and the part read into the
            // new block.
            read += clen;
        }

        return read;
    }

    /// <summary>
    /// Appends the specified octets to the end of the buffer.
    /// The capacity of the buffer is increased if needed.
    /// </summary>
    /// <param name="octets">
    /// The span to append.
    /// </param>
    public void Write(ReadOnlySpan<byte> octets)
    {
        if (!IsExclusive())
            ThrowInvalidState();

        WriteSpan(octets);
    }

    public void ReadFrom(ByteSegment2 octetsSource)
    {
        byte[] buf;
        ArrayPool<byte> pool = ArrayPool<byte>.Shared;
        // A pooled 16 KiB scratch buffer bounds each copy; it is returned even when a read or
        // write throws.
        buf = pool.Rent(16384);
        try
        {
            Span<byte> span;
            var reader = new BlobReader(octetsSource);
            while (reader.GetRemaining() > 0)
            {
                int toCopy = Math.Min(reader.GetRemaining(), buf.Length);

                span = buf.AsSpan(0, toCopy);
                reader.Read(span);
                Write(span);
            }
        }
        finally
        {
            pool.Return(buf, false);
        }
    }

    public void PadToLength(int length)
    {
        // A length at or below the current total gives a zero or negative count, and a negative
        // count throws.
        WriteRepeatedByte(0, length - GetTotalLength());
    }

    public void PadToAligned(int alignment)
    {
        int length = GetTotalLength();
        // Example: length 13 with alignment 8 pads 3 zero octets to reach 16.
        WriteRepeatedByte(0, Arithmetic.AlignUp(length, alignment) - length);
    }

    public void WriteBool(bool value)
    {
        WriteByte((byte)(value ? 1 : 0));
    }

    /// <summary>
    /// Appends an 8-bit unsigned integer octet to the end of the byte buffer.
    /// </summary>
    /// <param name="value">
    /// The octet value to append.
    /// </param>
    public void WriteByte(byte value)
    {
        int i = ReserveBytes(1);
        data[i] = value;
    }

    public void WriteSByte(sbyte value)
    {
        WriteByte((byte)value);
    }

    public void WriteDouble(double value)
    {
        int i = ReserveBytes(8);
        // Multi-octet values never cross blocks, since ReserveBytes gives a contiguous slot in the
        // current block.
        LittleEndianBitConverter.FillBytes(value, data, i);
    }

    public void WriteFloat(float value)
    {
        int i = ReserveBytes(4);
        LittleEndianBitConverter.FillBytes(value, data, i);
    }

    public void WriteInt16(short value)
    {
        WriteUInt16((ushort)value);
    }

    public void WriteUInt16(ushort value)
    {
        int i = ReserveBytes(2);
        LittleEndianBitConverter.FillBytes(value, data, i);
    }

    public void WriteInt16BigEndian(short value)
    {
        WriteUInt16BigEndian((ushort)value);
    }

    public void WriteUInt16BigEndian(ushort value)
    {
        int i = ReserveBytes(2);
        BigEndianBitConverter.FillBytes(value, data, i);
    }

    public void WriteInt32BigEndian(int value)
    {
        WriteUInt32BigEndian((uint)value);
    }

    public void WriteUInt32BigEndian(uint value)
    {
        int i = ReserveBytes(4);
        BigEndianBitConverter.FillBytes(value, data, i);
    }

    public void WriteInt32(int value)
    {
        WriteUInt32((uint)value);
    }

    public void WriteUInt32(uint value)
    {
        int i = ReserveBytes(4);
        LittleEndianBitConverter.FillBytes(value, data, i);
    }

    public void WriteInt64(long value)
    {
        WriteUInt64((ulong)value);
    }

    public void WriteUInt64(ulong value)
    {
        int i = ReserveBytes(8);
        LittleEndianBitConverter.FillBytes(value, data, i);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DoesNotReturn]
    public static void ThrowInvalidState()
    {
        throw new InvalidOperationException("The buffer is in an invalid state.");
    }

    #endregion
}
