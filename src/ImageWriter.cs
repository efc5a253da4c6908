/*
 * Serializes the tree, strings and blobs of a MetadataStore into one binary image: a file header,
 * two section headers, a directory section, a data section, a symbol table and an empty string
 * table. The constructor runs ComputeLayout, which fixes every position and size up front, and the
 * Write methods must emit bytes in exactly the order those positions assume. WriteDirectory stores
 * leaf positions in m_blobs, and WriteRelocations reads them afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

sealed class ImageWriter
{
    readonly CodecKind m_machine;
    readonly MetadataStore.TrieNode m_root;
    readonly IReadOnlyList<string> m_strings;
    readonly (byte[] Data, uint Offset)[] m_blobs;
    uint m_size;
    uint m_symbolTablePointer;
    uint m_directorySize;
    uint m_directoryPointer;
    uint m_relocationsPointer;
    uint m_dataSize;
    uint m_dataPointer;
    readonly List<uint> m_stringOffsets = new List<uint>();
    /// <summary>
    /// Offset of each blob within the data section after 8-byte padding; it becomes the value of
    /// that blob's symbol record.
    /// </summary>
    readonly List<uint> m_dataOffsets = new List<uint>();

    public ImageWriter(CodecKind machine, MetadataStore store)
    {
        m_machine = machine;
        m_root = store.Root();
        m_blobs = store.Blobs().Select(blob => (blob, 0u)).ToArray();
        m_strings = store.Strings();
        ComputeLayout();
    }

    public void Write(Stream stream, uint timestamp)
    {
        // Everything is built in memory and copied to the stream only at the end, so a failure
        // such as an unsupported machine in WriteRelocations leaves the stream untouched.
        var target = new ByteRope((int)m_size);
        WriteFileHeader(target, timestamp);
        WriteDirectorySectionHeader(target);
        WriteDataSectionHeader(target);
        WriteDirectorySection(target);
        WriteDataSection(target);
        WriteSymbolTable(target);
        WriteStringTable(target);
        target.WriteTo(stream);
    }

    void ComputeLayout()
    {
        // Reserves 20 bytes for the file header and 80 for the two section headers that precede
        // the directory section, so the directory starts at offset 100.
        m_size = 20;
        m_size += 80;
        ComputeDirectoryLayout();
        ComputeDataLayout();
        // The symbol table takes 18 bytes for the first record and 72 for the two section records
        // with their auxiliary entries. It takes 18 more per blob symbol, then 4 for the size word
        // that WriteStringTable writes.
        m_symbolTablePointer = m_size;
        m_size += 18;
        m_size += 72;
        m_size += (uint)(m_blobs.Length * 18);
        m_size += 4;
    }

    void ComputeDirectoryLayout()
    {
        m_directoryPointer = m_size;
        m_directorySize = (uint)m_root.bieb();

        // Strings follow the tree directly, so the first string's offset equals the tree size.
        // Each entry is a 2-byte length plus its UTF-16 bytes; for example, "AB" takes 6 bytes.
        uint stringOffset = m_directorySize;
        uint stringsSize = 0;
        foreach (string s in m_strings)
        {
            m_stringOffsets.Add(stringOffset);
            uint entrySize = (uint)(Encoding.Unicode.GetByteCount(s) + 2);
            stringOffset += entrySize;
            stringsSize += entrySize;
        }

        // Strings are padded to 4 bytes, as WriteStrings does. Relocations follow at 10 bytes per
        // blob, and the end is rounded to 8 to match PadToAligned(8) in WriteDirectorySection.
        m_directorySize += Align(stringsSize, 4);
        m_relocationsPointer = m_size + m_directorySize;
        m_size += m_directorySize;
        m_size += (uint)(m_blobs.Length * 10);
        m_size = Align(m_size, 8);
    }

    void ComputeDataLayout()
    {
        m_dataPointer = m_size;
        m_dataSize = 0;
        foreach (var blob in m_blobs)
        {
            // For blobs of 5 and 12 bytes the offsets are 0 and 8, and the section size is 8 + 16
            // = 24.
            m_dataOffsets.Add(m_dataSize);
            m_dataSize += Align((uint)blob.Data.Length, 8);
        }
        m_size += m_dataSize;
        m_size = Align(m_size, 8);
    }

    void WriteFileHeader(ByteRope target, uint timestamp)
    {
        var header = default(RecordHeader5);
        header.SetOwner(m_machine);
        header.SetRevision(2);
        header.SetLength((int)timestamp);
        header.SetLinkIndex((int)m_symbolTablePointer);
        // The symbol count is the five fixed entries written by WriteSymbolTable (three records
        // and two auxiliary entries) plus one per blob.
        header.SetOffset(m_blobs.Length + 5);
        header.SetTag(0);
        header.SetCategory(Characteristics.Machine32Bit);
        header.WriteTo(target);
    }

    void WriteDirectorySectionHeader(ByteRope target)
    {
        var header = new SectionHeader(
            StringTable4.airm(-662144864),
            0,
            0,
            (int)m_directorySize,
            (int)m_directoryPointer,
            (int)m_relocationsPointer,
            0,
            (ushort)m_blobs.Length,
            0,
            SectionFlags.ContainsInitializedData | SectionFlags.MemoryRead);
        header.aaxd(target);
    }

    void WriteDataSectionHeader(ByteRope target)
    {
        var header = new SectionHeader(
            StringTable4.airm(-662144847),
            0,
            0,
            (int)m_dataSize,
            (int)m_dataPointer,
            0,
            0,
            0,
            0,
            SectionFlags.ContainsInitializedData | SectionFlags.MemoryRead);
        header.aaxd(target);
    }

    void WriteDirectorySection(ByteRope target)
    {
        WriteDirectory(target);
        WriteStrings(target);
        WriteRelocations(target);
        target.PadToAligned(8);
    }

    void WriteDataSection(ByteRope target)
    {
        foreach (var blob in m_blobs)
        {
            target.Write(blob.Data);
            target.PadToAligned(8);
        }
    }

    void WriteSymbolTable(ByteRope target)
    {
        // This first record, the two section records and their auxiliary entries fill symbol
        // indices 0 to 4, so the first blob symbol is index 5.
        var record = default(ChunkRecord);
        record.pav = Encoding.UTF8.GetBytes(StringTable4.airm(-662144702));
        record.paw = 17;
        record.pax = -1;
        record.pay = SymbolKind.Null;
        record.paz = RecordKind.Static;
        record.pba = 0;
        record.pbb(target);

        record = default(ChunkRecord);
        record.pav = Encoding.UTF8.GetBytes(StringTable4.airm(-662144864));
        record.paw = 0;
        record.pax = 1;
        record.pay = SymbolKind.Null;
        record.paz = RecordKind.Static;
        record.pba = 1;
        record.pbb(target);

        if (m_blobs.Length > 0xFFFFFF)
            throw new Exception(StringTable4.airm(-662144685));

        new EntryHeader
        {
            agic = m_directorySize,
            agid = (ushort)m_blobs.Length,
            agie = 0,
            agif = 0,
            agig = 0,
            Kind = 0
        }.WriteTo(target);

        record = default(ChunkRecord);
        record.pav = Encoding.UTF8.GetBytes(StringTable4.airm(-662144847));
        record.paw = 0;
        record.pax = 2;
        record.pay = SymbolKind.Null;
        record.paz = RecordKind.Static;
        record.pba = 1;
        record.pbb(target);

        new EntryHeader
        {
            agic = m_dataSize,
            agid = 0,
            agie = 0,
            agif = 0,
            agig = 0,
            Kind = 0
        }.WriteTo(target);

        // Each blob record uses the data section record's pax value of 2, and its value is the
        // blob's offset from ComputeDataLayout.
        for (int i = 0; i < m_blobs.Length; i++)
        {
            record = default(ChunkRecord);
            record.pav = Encoding.UTF8.GetBytes(string.Format(StringTable4.airm(-662144666), i));
            record.paw = (int)m_dataOffsets[i];
            record.pax = 2;
            record.pay = SymbolKind.Null;
            record.paz = RecordKind.Static;
            record.pba = 0;
            record.pbb(target);
        }
    }

    void WriteStringTable(ByteRope target)
    {
        target.WriteInt32(0);
    }

    /// <summary>
    /// Writes the tree breadth-first: each node is a 16-byte header plus 8 bytes per entry, with
    /// named entries before id entries. Child positions are handed out from nextOffset in visiting
    /// order. Branches are queued, and leaves are collected and written as 16-byte data entries
    /// after all nodes.
    /// </summary>
    void WriteDirectory(ByteRope target)
    {
        var queue = new Queue<MetadataStore.TrieNode>();
        queue.Enqueue(m_root);
        // Starts just past the root's own record. For example, a root with one named and two id
        // entries makes the first free position 16 + 3 * 8 = 40.
        int nextOffset = 16 + (m_root.bidz().Count + m_root.bidy().Count) * 8;
        var leaves = new List<MetadataStore.TrieNode>();
        uint written = 0;

        while (queue.Count > 0)
        {
            var node = queue.Dequeue();
            var idEntries = node.bidy();
            var namedEntries = node.bidz();

            new NodeRecordHeader
            {
                PackedFlags = node.aghw(),
                timestamp = 0,
                majorVersion = node.biea(),
                minorVersion = node.bied(),
                namedEntryCount = (ushort)namedEntries.Count,
                entryCount = (ushort)idEntries.Count
            }.WriteTo(target);
            written += 16;

            foreach (var pair in namedEntries)
            {
                var entry = default(FlaggedOffsetPair);
                // Named entries point at the string's directory-relative offset computed in
                // ComputeDirectoryLayout.
                entry.SetOffset(m_stringOffsets[(int)pair.Value.bidx()]);
                // Leaf entries store the raw position in lengthWord. Branch entries go through
                // SetLength and reserve room for the child's own header and entries.
                if (pair.Value.aghu())
                {
                    entry.lengthWord = (uint)nextOffset;
                    nextOffset += 16;
                    leaves.Add(pair.Value);
                }
                else
                {
                    entry.SetLength((uint)nextOffset);
                    nextOffset += 16 + (pair.Value.bidz().Count + pair.Value.bidy().Count) * 8;
                    queue.Enqueue(pair.Value);
                }
                entry.WriteTo(target);
                written += 8;
            }

            foreach (var pair in idEntries)
            {
                var entry = default(FlaggedOffsetPair);
                entry.offsetWord = pair.Key;
                if (pair.Value.aghu())
                {
                    entry.lengthWord = (uint)nextOffset;
                    nextOffset += 16;
                    leaves.Add(pair.Value);
                }
                else
                {
                    entry.SetLength((uint)nextOffset);
                    nextOffset += 16 + (pair.Value.bidz().Count + pair.Value.bidy().Count) * 8;
                    queue.Enqueue(pair.Value);
                }
                entry.WriteTo(target);
                written += 8;
            }
        }

        foreach (var leaf in leaves)
        {
            int index = (int)leaf.aghv();
            // written is the directory-relative position of this leaf's data entry, and
            // WriteRelocations uses it as the blob's relocation address, so WriteDirectory must
            // run first.
            m_blobs[index].Offset = written;
            var dataEntry = new ResourceEntry3
            {
                annr = 0,
                anns = (uint)m_blobs[index].Data.Length,
                annt = 0,
                annu = 0
            };
            dataEntry.annv(target);
            written += 16;
        }
    }

    void WriteStrings(ByteRope target)
    {
        uint size = 0;
        foreach (string s in m_strings)
        {
            int start = target.GetTotalLength();
            target.WriteUInt16((ushort)s.Length);
            target.Write(Encoding.Unicode.GetBytes(s));
            size += (uint)(target.GetTotalLength() - start);
        }

        // Pads to a multiple of 4, matching the space ComputeDirectoryLayout reserved; for
        // example, 6 bytes of strings get 2 zero bytes.
        uint padding = Align(size, 4) - size;
        for (int i = 0; i < padding; i++)
            target.WriteByte(0);
    }

    void WriteRelocations(ByteRope target)
    {
        // Blob symbols follow the five fixed symbol entries, so blob i refers to symbol 5 + i.
        uint symbolIndex = 5;
        for (int i = 0; i < m_blobs.Length; i++)
        {
            var relocation = default(BlobDescriptor);
            relocation.anol(m_blobs[i].Offset);
            relocation.anom(symbolIndex++);

            ReferenceKind kind;
            switch (m_machine)
            {
                case CodecKind.I386:
                    kind = ReferenceKind.I386Dir32NB;
                    break;
                case CodecKind.Amd64:
                    kind = ReferenceKind.Amd64Addr32NB;
                    break;
                case CodecKind.Arm:
                case CodecKind.ArmNT:
                    kind = ReferenceKind.ArmAddr32NB;
                    break;
                case CodecKind.Arm64:
                    kind = ReferenceKind.Arm64Addr32NB;
                    break;
                default:
                    throw new InvalidOperationException(string.Format(StringTable4.airm(-662144649), m_machine));
            }

            relocation.anol(kind);
            relocation.anol(target);
        }
    }

    /// <summary>
    /// Rounds up to a multiple of alignment: Align(13, 8) = 20 / 8 * 8 = 16, Align(16, 8) = 16, and
    /// Align(0, 8) = 0.
    /// </summary>
    static uint Align(uint value, uint alignment)
    {
        return (value + alignment - 1) / alignment * alignment;
    }
}
