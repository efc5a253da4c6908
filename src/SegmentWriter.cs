/*
 * Builds a segment out of byte chunks and optional integer values, reserves allocator space sized
 * from them, and then writes it. SegmentWriter.Reserve must run before WriteTo2, because Reserve
 * creates the auxiliary group and pre-encodes the extra values that WriteTo2 copies out. WriteTo2
 * writes a 56-byte header and the chunks into the writer's own group. It then writes the encoded
 * values followed by section records into the auxiliary group. BlockLocation orders group/offset
 * pairs, NamedEntry serializes a padded name record, and BlockHeader reserves and writes group 1
 * in the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Talrono.FX;
using Talrono.FX.IO;

internal sealed class SegmentWriter
{
    private readonly SlotAllocator allocator;

    private FormatVersion version = FormatVersion.V20040203;

    private int size;

    /// <summary>
    /// Created on the first AddChunk, so null means no chunk has been added yet.
    /// </summary>
    private List<byte[]>? chunks;

    private List<int>? extraValues;

    private readonly int streamIndex;

    /// <summary>
    /// One record for the first chunk and one for each chunk that crosses an 8192-byte boundary;
    /// written into the auxiliary group.
    /// </summary>
    private List<SectionRecord>? records;

    private MemoryStream? extraStream;

    /// <summary>
    /// -1 means no auxiliary group exists; only Reserve assigns a real group index.
    /// </summary>
    private short auxiliaryIndex = -1;

    public SegmentWriter (SlotAllocator allocator, int streamIndex)
    {
        this.allocator = allocator;
        this.streamIndex = streamIndex;
    }

    public FormatVersion Version
    {
        get => version;
        set => version = value;
    }

    public void AddChunk (byte[] data, int? extra)
    {
        int bounds = size + data.Length;

        const int PageSize = 8192;

        // True for the first chunk, because the pattern also matches a null or empty list, or when
        // the new end reaches a later page. Example: size 8000 plus 500 bytes gives 8500, and
        // 8500/8192 = 1 > 8000/8192 = 0, so a record is added with OffsetValue 4096 + chunk index
        // and start 8000.
        if ((bounds / PageSize > size / PageSize) || chunks is not { Count: > 0 })
            (records ??= new ()).Add (
                new (new OffsetValue (4096 + (chunks?.Count ?? 0)), size));

        size = bounds;

        (chunks ??= new ()).Add (data);

        if (extra is { } value)
            (extraValues ??= new ()).Add (value);
    }

    public void Reserve ()
    {
        // The main group must hold the 56-byte header plus every chunk byte added so far; chunks
        // added after Reserve are not counted.
        int headerSize = ComputeHeaderSize ();
        allocator.ResizeGroup (streamIndex, headerSize);

        int auxiliaryTotal = GetExtraSize () + GetRecordsSize ();

        // With no values and no records, auxiliaryIndex stays -1 and WriteTo2 skips the auxiliary
        // output.
        if (auxiliaryTotal == 0)
            return;

        auxiliaryIndex = (short) allocator.CreateGroup (auxiliaryTotal);

        if (extraValues is not null)
            if (extraValues.Count > 0)
            {
                extraStream = new ();
                var bw = new BitWriter (extraStream, LittleEndianBitConverter.Instance);
                // Values are reduced modulo 262143, the same value as the header's abhq, e.g.
                // 262145 becomes 2; negative inputs stay negative under C# %.
                foreach (int value in extraValues)
                    bw.Write (value % 262143);
            }
    }

    public int ChunkCount => chunks?.Count ?? 0;

    public void WriteTo2 (AllocationLayout layout, Stream stream)
    {
        byte[] bytes;
        var bw = new BitWriter (BlockStream.CreateAt (layout, stream, streamIndex), LittleEndianBitConverter.Instance);

        // The header goes first in the block stream, ahead of the chunk bytes, which matches the
        // 56 + size that Reserve reserved.
        CreateHeader ().abhu (bw);

        if (chunks is not null)
        {
            foreach (byte[] b in chunks)
            {
                bytes = b;
                bw.Write (bytes);
            }

            // Reached only when chunks is non-null, so records and values without any chunk are
            // not written.
            if (auxiliaryIndex != -1)
            {
                var auxiliaryStream = BlockStream.CreateAt (layout, stream, auxiliaryIndex);
                var auxiliaryWriter = new BitWriter (auxiliaryStream, LittleEndianBitConverter.Instance);

                // Encoded values come before the records, matching the header sections built in
                // CreateHeader.
                extraStream?.WriteTo (auxiliaryStream);

                if (records is not null)
                    foreach (SectionRecord record in records)
                        record.WriteTo (auxiliaryWriter);
            }
        }
    }

    public int ComputeHeaderSize ()
    {
        // 56 is the fixed header length, the same value written to abhj.
        return 56 + size;
    }

    private int GetExtraSize ()
    {
        if (extraValues is null)
            return 0;

        return extraValues.Count * 4;
    }

    private int GetRecordsSize ()
    {
        // Each section record is counted as 8 bytes.
        return (records?.Count ?? 0) * 8;
    }

    private RecordHeader3 CreateHeader ()
    {
        var header = new RecordHeader3 ()
        {
            abhi = (int) (uint) Version,
            abhj = 56,
            abhk = 4096,
            abhl = 4096 + ChunkCount,
            abhm = size,
            abhn = auxiliaryIndex,
            abho = -1,
            abhp = 4,
            abhq = (1 << 18) - 1,
        };

        header.abhr.abhv = 0;
        header.abhr.abhw = GetExtraSize ();
        // Sections are laid out back to back in the auxiliary group. With 3 values and 2 records,
        // abhr covers 0–12, abht sits at 12 with length 0, and abhs covers 12–28.
        header.abht.abhv = header.abhr.abhv + header.abhr.abhw;
        header.abht.abhw = 0;
        header.abhs.abhv = header.abht.abhv + header.abht.abhw;
        header.abhs.abhw = GetRecordsSize ();

        return header;
    }
}


internal readonly struct BlockLocation : IEquatable<BlockLocation>, IComparable<BlockLocation>
{
    public readonly ushort Group;

    public readonly uint Offset;

    public BlockLocation (ushort group, int offset)
    {
        Group = group;
        // Negative offsets wrap to large unsigned values.
        Offset = (uint) offset;
    }

    public BlockLocation (ushort group, uint offset)
    {
        Group = group;
        Offset = offset;
    }

    public static bool operator <=(BlockLocation a, BlockLocation @as)
    {
        return a.CompareTo (@as) <= 0;
    }

    public static bool operator <(BlockLocation a, BlockLocation @as)
    {
        return a.CompareTo (@as) < 0;
    }

    public static bool operator >=(BlockLocation a, BlockLocation @as)
    {
        return a.CompareTo (@as) >= 0;
    }

    public static bool operator >(BlockLocation a, BlockLocation @as)
    {
        return a.CompareTo (@as) > 0;
    }

    public static bool operator ==(BlockLocation a, BlockLocation @as)
    {
        return a.Equals (@as);
    }

    public static bool operator !=(BlockLocation a, BlockLocation @as)
    {
        return !a.Equals (@as);
    }

    public int CompareTo (BlockLocation a)
    {
        // Orders by group first, so any offset in a lower group sorts before every offset in a
        // higher group.
        if (Group != a.Group)
            return Group.CompareTo (a.Group);
        else
            return Offset.CompareTo (a.Offset);
    }

    public bool Equals (BlockLocation a) =>
        Group == a.Group && Offset == a.Offset;

    public override bool Equals (object? a)
    {
        if (a is not BlockLocation location)
            return false;

        return Equals (location);
    }

    public override int GetHashCode ()
    {
        // Group fills the upper 16 bits and is XORed with the offset, so offsets of 65536 or more
        // can give equal hashes for different locations.
        return (Group << 16) ^ (int) Offset;
    }

    public override string ToString () =>
                                    string.Format ("({0}:{1})", Group, Offset);

    public static BlockLocation Read (BinaryReader a)
    {
        uint by;
        by = a.ReadUInt32 ();
        return new (a.ReadUInt16 (), by);
    }

    public void Write (BinaryWriter a)
    {
        a.Write (Offset);
        a.Write (Group);
    }
}


internal sealed record NamedEntry (int EntryId, BlockLocation Location, string Name) : RecordBase3
{
    /// <summary>
    /// Counts 14 fixed bytes (length, kind, id, 4-byte offset, 2-byte group) plus the UTF-8 name
    /// and its zero terminator, passed through RoundingMath.RoundUp with 4.
    /// </summary>
    public int Size =>
        RoundingMath.RoundUp (14 + Encoding.UTF8.GetByteCount (Name) + 1, 4, 0);

    public RecordKind3 Kind => RecordKind3.SourceFiles;

    public void WriteTo (BinaryWriter a)
    {
        // The length prefix excludes its own 2 bytes.
        a.Write ((short) (Size - 2));
        a.Write ((short) (ushort) Kind);
        a.Write (EntryId);
        Location.Write (a);
        a.Write (Encoding.UTF8.GetBytes (Name));
        a.Write ((byte) 0);
        BinaryExtensions.PadTo (a.BaseStream, 4);
    }

    public static NamedEntry Read (BinaryReader a, bool headerRead)
    {
        // A headerRead of true means the caller has already consumed the length and kind fields.
        if (!headerRead)
        {
            _ = a.ReadInt16 ();
            var by = (RecordKind3) (ushort) a.ReadInt16 ();

            if (by != RecordKind3.SourceFiles)
                throw new InvalidOperationException (string.Format ("Invalid SourceFilesItem item ID {0}", by));
        }

        int id = a.ReadInt32 ();

        var fileElementId = BlockLocation.Read (a);

        string name = BinaryExtensions.ReadNullTerminatedString (a);
        var item = new NamedEntry (id, fileElementId, name);
        // Skips the padding between the terminator and Size so the reader stops at the next
        // record.
        a.ReadBytes (item.Size - 14 - Encoding.UTF8.GetByteCount (name) - 1);

        return item;
    }
}


internal sealed class StringTableRecord : RecordWriterBase
{
    private readonly TextRecord3 text;

    public StringTableRecord (string a)
    {
        text = new (a);
    }

    public void WriteRecord (int a, int @as, BinaryWriter by)
    {
        // Writes only the wrapped text; the two integer arguments do not affect the output.
        text.Write (by);
    }
}


internal sealed class BlockHeader
{
    private readonly SlotAllocator allocator;

    private VersionCode format = VersionCode.V20000404;

    private int recordCount;

    private List<RecordOffset>? offsets;

    private int timestamp;

    private Guid id = Guid.Empty;

    private readonly StringTable2 names;

    public BlockHeader (SlotAllocator a, StringTable2 @as)
    {
        allocator = a;
        names = @as;
        // Defaults to the current Unix time in seconds, cast to int.
        Timestamp = (int) DateTimeOffset.UtcNow.ToUnixTimeSeconds ();
    }

    public VersionCode Format
    {
        get => format;
        set => format = value;
    }

    public int RecordCount
    {
        get => recordCount;
        set => recordCount = value;
    }

    public int Timestamp
    {
        get => timestamp;
        set => timestamp = value;
    }

    public Guid Id
    {
        get => id;
        set => id = value;
    }

    public void AddOffset (RecordOffset a)
    {
        (offsets ??= new ()).Add (a);
    }

    public void ReserveHeader ()
    {
        // Reserves 28 bytes, the name table, and 4 bytes per offset plus 4 for the zero that
        // WriteTo writes before the offsets.
        int tls = 28 + names.GetByteSize () + ((offsets?.Count ?? 0) + 1) * 4;

        allocator.ResizeGroup (1, tls);
    }

    public void WriteTo (AllocationLayout a, Stream @as)
    {
        // Targets group 1, the same group that ReserveHeader resized.
        var bw = new BitWriter (BlockStream.CreateAt (a, @as, 1), LittleEndianBitConverter.Instance);

        // Timestamp is stored in the field named index and RecordCount in the field named version.
        var md = new FileHeader3 ()
        {
            kind = Format,
            index = Timestamp,
            version = RecordCount,
            id = Id,
        };

        md.Write4 (bw);
        names.WriteTo (bw);

        bw.Write (0);

        if (offsets is not null)
        {
            foreach (RecordOffset item in offsets)
                bw.Write ((int) (uint) item);
        }
    }
}
