using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Talrono.FX;
using Talrono.FX.IO;

internal sealed class ArchiveWriter2
{
    public ArchiveWriter2(SlotAllocator allocator)
    {
        this.allocator = allocator;
    }

    private readonly SlotAllocator allocator;
    private short flags;
    private short padding;
    private OrderedItemList extraData;
    private List<BinaryHeader> relocations;
    private ExportEntry[] exports;
    private ArchiveDate archiveDate = ArchiveDate.V70;
    private int revision = 1;
    private short signature = 25830;
    private short majorVersion = 2;
    private HeaderFlags headerFlags = HeaderFlags.Cee;
    private int sectionLimit = 65535;
    private int entryLimit = 65535;
    private int stringLimit = 65535;
    private readonly List<TableBuilder> sections = new List<TableBuilder>();
    private readonly List<RecordHeader6> records = new List<RecordHeader6>();
    private readonly Dictionary<string, int> nameIndices = new Dictionary<string, int>();
    private readonly StringHeap strings = new StringHeap();
    private readonly BlockEntry[] blocks = new BlockEntry[11];

    private static readonly Encoding encoding = Encoding.UTF8;

    public ArchiveDate GetArchiveDate()
    {
        return archiveDate;
    }

    public void SetArchiveDate(ArchiveDate value)
    {
        archiveDate = value;
    }

    public int GetRevision()
    {
        return revision;
    }

    public void SetRevision(int value)
    {
        revision = value;
    }

    public short GetFlags()
    {
        return flags;
    }

    public void SetFlags(short value)
    {
        flags = value;
    }

    public short GetSignature()
    {
        return signature;
    }

    public void SetSignature(short value)
    {
        signature = value;
    }

    public short GetMajorVersion()
    {
        return majorVersion;
    }

    public void SetMajorVersion(short value)
    {
        majorVersion = value;
    }

    public short GetPadding()
    {
        return padding;
    }

    public void SetPadding(short value)
    {
        padding = value;
    }

    public HeaderFlags GetHeaderFlags()
    {
        return headerFlags;
    }

    public void SetHeaderFlags(HeaderFlags value)
    {
        headerFlags = value;
    }

    public int GetSectionLimit()
    {
        return sectionLimit;
    }

    public void SetSectionLimit(int value)
    {
        sectionLimit = value;
    }

    public int GetEntryLimit()
    {
        return entryLimit;
    }

    public void SetEntryLimit(int value)
    {
        entryLimit = value;
    }

    public int GetStringLimit()
    {
        return stringLimit;
    }

    public void SetStringLimit(int value)
    {
        stringLimit = value;
    }

    public ExportEntry[] Exports
    {
        get { return exports; }
        set { exports = value; }
    }

    /// <summary>
    /// Builds the flags word with bit 15 always set, the major value masked to bits 8..14 and minor
    /// in bits 0..7; major 3 and minor 5 give 0x8305. A major above 127 loses its top bit.
    /// </summary>
    public void WriteFlagsWord(byte major, byte minor)
    {
        SetFlags((short)((major << 8) & 0x7f00));
        SetFlags((short)(GetFlags() | (minor & 0x00ff)));
        SetFlags((short)(GetFlags() | 0x8000));
    }

    public void SetBlock(CodePoint index, byte[] data)
    {
        blocks[(int)index] = new BlockEntry(writer => writer.Write(data), data.Length);
    }

    public int GetStringOffset(string value)
    {
        return strings.GetStringIndex(value);
    }

    /// <summary>
    /// 64 is the fixed header size; the sum must equal what WriteArchive writes into group 3.
    /// </summary>
    public int ComputeSize()
    {
        int size = 64;

        size += GetNameTableSize();
        size += GetSectionsSize();
        size += GetRelocationsSize();
        size += GetExportsSize();
        size += GetBlockTableSize();
        size += strings.GetSerializedSize();

        return size;
    }

    public void AddExtraData(Metrics item)
    {
        var list = extraData;
        if (list is null)
            list = extraData = new OrderedItemList(false);
        list.Add(item);
    }

    public void AddRecord(RecordHeader6 record)
    {
        records.Add(record);
    }

    public TableBuilder AddSection(string name)
    {
        var index = sections.Count;
        var section = new TableBuilder(name, index, allocator);
        sections.Add(section);
        return section;
    }

    /// <summary>
    /// A name gets its table index the first time it is seen, so indices follow first registration
    /// order. A section still records every name it is given, even repeats.
    /// </summary>
    public void RegisterName(TableBuilder section, string name)
    {
        if (!nameIndices.TryGetValue(name, out int offset))
        {
            nameIndices[name] = nameIndices.Count;
        }
        section.AddName(name);
    }

    public int FindName(string name)
    {
        if (nameIndices.TryGetValue(name, out int index))
        {
            return index;
        }
        else
        {
            throw new Exception(StringTable4.GetString(-662169411));
        }
    }

    /// <summary>
    /// Call once after all sections, records and extra data are added and before WriteArchive.
    /// Extra data goes to block 9 and records to block 0, each record taking 16 bytes, so 3 records
    /// reserve 48 bytes.
    /// </summary>
    public void Finalize()
    {
        if (extraData is object)
        {
            blocks[9] = new BlockEntry(writer => WriteExtraData(writer), extraData.GetSerializedSize());
        }

        if (records.Count != 0)
        {
            blocks[0] = new BlockEntry(writer => WriteRecords(writer), 16 * records.Count);
        }

        foreach (var block in blocks)
        {
            if (block is null)
                continue;
            // Each present block gets its own allocator group sized up front; this must happen
            // before WriteArchive, which throws if a present block has no slot.
            block.Slot = new short?((short)allocator.CreateGroup(block.Size));
        }

        foreach (var section in sections)
        {
            section.Compress();
        }

        // Group 3 holds the main stream, so it is resized to the size computed after compression;
        // sections must be compressed first or their padded sizes would be stale.
        int length = ComputeSize();
        allocator.ResizeGroup(3, length);
    }

    /// <summary>
    /// Writes the main stream into group 3 in a fixed order: header, sections, relocations,
    /// exports, name table, strings, block slot table, then each block into its own group. The
    /// order must match ComputeSize and the header sizes, or the final length check throws.
    /// </summary>
    public void WriteArchive(AllocationLayout layout, Stream stream)
    {
        foreach (var section in sections)
        {
            section.UpdateHeader();
        }

        var nameTable = BuildNameTable((IReadOnlyCollection<TableBuilder>)sections, (IReadOnlyCollection<string>)nameIndices.Keys);

        var header = new ModuleHeader();
        header.Date = GetArchiveDate();
        header.Signature = -1;
        header.Version = GetRevision();
        header.Minor = GetFlags();
        header.Padding = (ushort)GetPadding();
        header.Reserved = GetMajorVersion();
        header.Build = GetSignature();
        header.HeaderFlags = (ushort)GetHeaderFlags();
        header.End = strings.GetSerializedSize();
        header.Count = nameTable.Length;
        header.SectionsSize = GetSectionsSize();
        header.BlockTableSize = blocks.Length * 2;
        header.RelocationsSize = GetRelocationsSize();
        header.ExportsSize = GetExportsSize();
        header.Extra = 0;
        header.StringIndex = (short)GetStringLimit();
        header.EntryIndex = (short)GetEntryLimit();
        header.ServerIndex = 0;
        header.Major = (short)GetSectionLimit();

        var writer = new BitWriter(BlockStream.CreateAt(layout, stream, 3), LittleEndianBitConverter.Instance);
        header.WriteTo(writer);

        foreach (var section in sections)
            section.Write2(writer, layout, stream);

        if (relocations is object && relocations.Count > 0)
        {
            writer.Write(0xf13072cd);
            foreach (var relocation in relocations)
                relocation.Write(writer);
        }

        if (Exports is object && Exports.Length > 0)
        {
            ushort count = (ushort)Exports.Length;
            new FormatVersion2 { Major = count, Minor = count }.WriteTo(writer);
            foreach (var entry in Exports)
                entry.WriteTo(writer);
        }

        writer.Write(nameTable);
        strings.WriteTo(writer);

        // One signed 16-bit slot per block entry, with -1 for an absent block, so the table is
        // always 11 * 2 = 22 bytes whatever is present.
        foreach (var block in blocks)
        {
            short slot = block?.Slot ?? (short)-1;
            writer.Write(slot);
        }

        foreach (var block in blocks)
        {
            if (block is null)
                continue;
            short? slot = block.Slot;
            if (!slot.HasValue)
                throw new InvalidOperationException(StringTable4.GetString(-662169234));
            var blockWriter = new BitWriter(BlockStream.CreateAt(layout, stream, (int)slot.Value), LittleEndianBitConverter.Instance);
            block.Writer.Invoke(blockWriter);
        }

        // Any bytes left unwritten in group 3 mean ComputeSize disagreed with what was written.
        if (writer.BaseStream.Length - writer.BaseStream.Position != 0)
            throw new Exception(StringTable4.GetString(-662169336));
    }

    public void AddRelocation(BinaryHeader relocation)
    {
        var list = relocations;
        if (list is null)
            list = relocations = new List<BinaryHeader>();
        list.Add(relocation);
    }

    /// <summary>
    /// Returns one entry per item plus a closing entry with length 0xffffffff, so the array is
    /// always items.Length + 1 long. Frame numbers start at 1.
    /// </summary>
    public static ExportEntry[] BuildExports(SourceItem[] items)
    {
        var entries = new ExportEntry[items.Length + 1];
        int index = 0;
        foreach (var item in items)
        {
            entries[index] = new ExportEntry {
                Frame = (ushort)(index + 1),
                NameIndex = 0xffff,
                ClassIndex = 0xffff,
                Flags = GetExportFlags(item.Characteristics),
                Length = (uint)item.Size
            };
            index++;
        }

        entries[index] = new ExportEntry {
            Frame = (ushort)(index + 1),
            NameIndex = 0xffff,
            ClassIndex = 0xffff,
            Flags = ExportFlags.IsAbsoluteAddress | ExportFlags.AddressIs32Bit,
            Length = 0xffffffff
        };

        return entries;
    }

    private int GetSectionsSize()
    {
        return (from part in sections
                select part.GetPaddedSize()).Sum();
    }

    /// <summary>
    /// Two ushort counts, then per section a ushort index and a ushort name count, then a 4-byte
    /// offset per section name. For example, 2 sections with 3 names in total take 2 + 2 + 4 + 4 +
    /// 12 = 24 bytes.
    /// </summary>
    private static int GetIndexSize(IReadOnlyCollection<TableBuilder> sections)
    {
        int size = 0;
        size += 2;
        size += 2;
        size += sections.Count * 2;
        size += sections.Count * 2;
        size += sections.Select(part => part.GetNames().Count).Sum() * 4;
        return size;
    }

    /// <summary>
    /// A 4-byte leading marker followed by 28 bytes per relocation; when there are none the block
    /// is left out entirely.
    /// </summary>
    private int GetRelocationsSize()
    {
        if (relocations == null || relocations.Count == 0) return 0;
        return 4 + 28 * relocations.Count;
    }

    /// <summary>
    /// A 4-byte count header followed by 20 bytes per export.
    /// </summary>
    private int GetExportsSize()
    {
        if (Exports == null || Exports.Length == 0) return 0;
        return 4 + 20 * Exports.Length;
    }

    private int GetNameTableSize()
    {
        return GetNameTableSize(sections, nameIndices.Keys);
    }

    /// <summary>
    /// The index and the name strings are rounded up together to a multiple of 4; names "ab" and
    /// "c" add 3 + 2 = 5 bytes.
    /// </summary>
    private static int GetNameTableSize(IReadOnlyCollection<TableBuilder> sections, IEnumerable<string> names)
    {
        return RoundingMath.RoundUp(GetIndexSize(sections) + GetNamesByteCount(names), 4, 0);
    }

    private static int GetNamesByteCount(IEnumerable<string> names)
    {
        int count = 0;
        foreach (var name in names)
            count += encoding.GetByteCount(name) + 1;

        return count;
    }

    private int GetBlockTableSize()
    {
        return blocks.Length * 2;
    }

    /// <summary>
    /// Layout is section count, name count, one ushort per section index, one ushort name count per
    /// section, one int offset per section name, then the NUL-terminated UTF-8 name strings padded
    /// to 4 bytes. The strings are written first at indexSize, then the stream rewinds to fill in
    /// the offsets.
    /// </summary>
    private static byte[] BuildNameTable(IReadOnlyCollection<TableBuilder> sections, IReadOnlyCollection<string> names)
    {
        int capacity = GetNameTableSize(sections, names);
        int indexSize = GetIndexSize(sections);
        var stream = new MemoryStream(capacity);
        var writer = new BitWriter(stream, LittleEndianBitConverter.Instance);
        // Counts are clamped to 65535 to fit the ushort fields; extra sections would still be
        // written below.
        ushort sectionCount = (ushort)Math.Min(ushort.MaxValue, sections.Count);
        ushort count = (ushort)Math.Min(ushort.MaxValue, names.Count);

        writer.Write(sectionCount);
        writer.Write(count);

        for (var index = 0; index < sectionCount; index++)
            writer.Write((ushort)index);

        foreach (var part in sections)
        {
            count = (ushort)part.GetNames().Count;
            writer.Write(count);
        }

        long position = stream.Position;

        stream.Position = indexSize;

        var offsets = new Dictionary<string, int>(StringComparer.Ordinal);

        foreach (string name in names)
        {
            // An offset is relative to the start of the string area, not to the table, so the
            // first name is always at 0.
            offsets[name] = (int)(stream.Position - indexSize);
            writer.Write(encoding.GetBytes(name));
            writer.Write((byte)0); // ASCIIZ
        }

        int written = (int)stream.Position - indexSize;
        int padding = RoundingMath.RoundUp((int)stream.Position - indexSize, 4, 0) - written;

        for (int i = 0; i < padding; i++)
            stream.WriteByte(0);

        if (capacity - stream.Position > 0)
            throw new Exception(StringTable4.GetString(-662169307));

        stream.Position = position;

        foreach (var part in sections)
        {
            foreach (string name in part.GetNames())
            {
                // Every name a section holds must also be in the names collection, or the offset
                // lookup throws.
                if (!offsets.TryGetValue(name, out int val))
                    throw new Exception(StringTable4.GetString(-662169109) + name + StringTable4.GetString(-662455331));
                writer.Write(val);
            }
        }

        if (indexSize - stream.Position > 4)
            throw new Exception(StringTable4.GetString(-662169216));

        return stream.ToArray();
    }

    /// <summary>
    /// Bits 30, 31 and 29 of the characteristics map to read, write and execute. The 32-bit flag is
    /// set when bit 17 is clear, and the selector flag is always set.
    /// </summary>
    private static ExportFlags GetExportFlags(int characteristics)
    {
        ExportFlags result = 0;

        if ((characteristics & 0x40000000) == 0x40000000)
            result |= ExportFlags.Read;
        if ((characteristics & int.MinValue) == int.MinValue)
            result |= ExportFlags.Write;
        if ((characteristics & 0x20000000) == 0x20000000)
            result |= ExportFlags.Execute;
        if ((characteristics & 0x20000) != 0x20000)
            result |= ExportFlags.AddressIs32Bit;
        result |= ExportFlags.IsSelector;

        return result;
    }

    private void WriteExtraData(BinaryWriter writer)
    {
        extraData.WriteTo(writer);
    }

    private void WriteRecords(BinaryWriter writer)
    {
        foreach (var record in records)
            record.WriteTo(writer);
    }

    private sealed record BlockEntry
    {
        public BlockEntry(Action<BinaryWriter> writer, int size)
        {
            Writer = writer;
            Size = size;
        }

        public Action<BinaryWriter> Writer { get; }

        public int Size { get; }

        public short? Slot { get; set; }
    }
}

internal struct FileHeader
{
    public string signature;
    public int alignment;
    public int version;
    public int flags;
    public int dataSize;
    public int reserved;
    public int[] blockMap;

    public static FileHeader ReadHeader(BinaryReader reader)
    {
        var header = default(FileHeader);

        header.signature = Encoding.ASCII.GetString(reader.ReadBytes(32));
        header.alignment = reader.ReadInt32();
        header.version = reader.ReadInt32();
        header.flags = reader.ReadInt32();
        header.dataSize = reader.ReadInt32();
        header.reserved = reader.ReadInt32();

        var map = new int[header.GetBlockMapLength()];
        for (int index = 0; index < map.Length; index++)
            map[index] = reader.ReadInt32();
        header.blockMap = map;

        return header;
    }

    /// <summary>
    /// The data size is rounded up to units and multiplied by 4 bytes per unit, then divided by the
    /// alignment with rounding up, which gives the map length.
    /// </summary>
    private int GetBlockMapLength()
    {
        int size = SlotAllocator.AlignToUnits(dataSize, alignment) * 4;
        return RoundingMath.CeilDivide(size, alignment);
    }

    public void WriteHeader(BinaryWriter writer)
    {
        writer.Write(Encoding.ASCII.GetBytes(StringTable4.GetString(-662167112)));
        writer.Write(alignment);
        writer.Write(version);
        writer.Write(flags);
        writer.Write(dataSize);
        writer.Write(reserved);

        // The map must have exactly the length that alignment and dataSize imply, so readers can
        // compute it the same way.
        if (blockMap == null || blockMap.Length != GetBlockMapLength())
            throw new InvalidOperationException(StringTable4.GetString(-662166635));
        foreach (int entry in blockMap)
            writer.Write(entry);
    }

    public int GetVersion()
    {
        return version;
    }

    public int GetPaddingSize()
    {
        // Version 3 gives 0 and lower versions give more; versions above 3 give a negative size.
        return 3 - GetVersion();
    }
}
