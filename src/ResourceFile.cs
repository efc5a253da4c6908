using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Talrono.FX;
using Talrono.FX.IO;

/// <summary>
/// Decoded representation of a block-structured resource stream.
/// </summary>
internal sealed class ResourceFile
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ResourceFile"/> class.
    /// </summary>
    /// <param name="stream">The stream that holds the blocks.</param>
    /// <param name="layout">The layout that maps section IDs to blocks.</param>
    public ResourceFile(Stream stream, AllocationLayout layout)
    {
        m_Stream = stream;
        m_Layout = layout;
    }

    /// <summary>
    /// Gets the binary reader that operates on a specified identifiable section.
    /// </summary>
    /// <param name="id">The section ID.</param>
    /// <returns>The binary reader.</returns>
    public BinaryReader OpenReader(uint id)
    {
        // The section number is cast to int for BlockStream.Create; values above int.MaxValue wrap
        // to negative. The block data is made seekable and decoded as little-endian.
        return new BitReader(
            BinaryExtensions.ToSeekableStream(BlockStream.Create(m_Layout, m_Stream, (int)id)),
            LittleEndianBitConverter.Instance);
    }

    /// <summary>
    /// Gets the binary reader that operates on a specific section.
    /// </summary>
    /// <param name="node">The section.</param>
    /// <returns>
    /// The binary reader.
    /// </returns>
    public BinaryReader OpenReaderFor(ResourceType node)
    {
        if (TryOpenReaderFor(node, out var reader))
            return reader;

        // Named sections that are absent are reported here as invalid data, while unknown enum
        // values throw ArgumentOutOfRangeException from TryOpenReaderFor.
        throw new InvalidDataException(string.Format(Resources.BAMLUnknownSectionByName, node));
    }

    /// <summary>
    /// Gets the binary reader that operates on a specific section.
    /// </summary>
    /// <param name="node">The section.</param>
    /// <param name="sectionReader">The binary reader.</param>
    /// <returns>
    ///   <c>true</c> if the operation was successful; otherwise, <c>false</c>.
    /// </returns>
    [SuppressMessage("Design", "CA1021:Avoid out parameters", Justification = "Stay close to the framework.")]
    public bool TryOpenReaderFor(ResourceType node, [NotNullWhen(true)] out BinaryReader? sectionReader)
    {
        // The first five kinds sit at fixed section numbers 0 to 4 and are opened without checking
        // HasEntry. Only the named kinds are looked up through the string table and checked for
        // existence.
        switch (node)
        {
            case ResourceType.Document:
                sectionReader = OpenReader(0);
                break;
            case ResourceType.StringTable:
                sectionReader = OpenReader(1);
                break;
            case ResourceType.KnownTypes:
                sectionReader = OpenReader(2);
                break;
            case ResourceType.TypeInfo:
                sectionReader = OpenReader(3);
                break;
            case ResourceType.AssemblyReferences:
                sectionReader = OpenReader(4);
                break;
            case ResourceType.Connect:
                // Reading a named kind loads the string table, which itself opens fixed section 1.
                sectionReader = TryOpenNamedReader(Resources.BAMLNameConnect, out sectionReader) ? sectionReader : null;
                break;
            case ResourceType.DeferableContent:
                sectionReader = TryOpenNamedReader(Resources.BAMLNameDeferableContent, out sectionReader) ? sectionReader : null;
                break;
            case ResourceType.Digest:
                sectionReader = TryOpenNamedReader(Resources.BAMLNameDigest, out sectionReader) ? sectionReader : null;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(node));
        }
        // Success is judged by whether a reader was produced, so the fixed-number cases always
        // report true.
        return sectionReader != null;
    }

    /// <summary>
    /// Gets the binary reader that operates on a specified section identified by its friendly name.
    /// </summary>
    /// <param name="name">The name of the section.</param>
    /// <param name="sectionReader">The binary reader.</param>
    /// <returns>
    ///   <c>true</c> if the operation was successful; otherwise, <c>false</c>.
    /// </returns>
    [SuppressMessage("Design", "CA1021:Avoid out parameters", Justification = "Stay close to the framework.")]
    public bool TryOpenNamedReader(string name, [NotNullWhen(true)] out BinaryReader? sectionReader)
    {
        // The registry is built from the lazily cached string table, so the first call reads
        // section 1 and later calls reuse it.
        var sectionRegistry = GetStringTable().GetIndex();

        if (sectionRegistry.TryGetValue(name, out var sectionId))
        {
            // The ID is limited to the ushort range before the unchecked cast to short. IDs from
            // 32768 to 65535 therefore become negative; 65535 becomes -1 and is rejected by
            // HasEntry.
            if (sectionId <= ushort.MaxValue && HasEntry(unchecked((short)sectionId)))
            {
                sectionReader = OpenReader(sectionId);
                return true;
            }
        }

        sectionReader = default;
        return false;
    }

    /// <summary>
    /// Checks if the stream has a section specified by its ID.
    /// </summary>
    /// <param name="sectionId">The section ID.</param>
    /// <returns><c>true</c> if the stream has a section specified by its ID; otherwise, <c>false</c>.</returns>
    public bool HasEntry(short sectionId)
    {
        // A value of -1 marks a missing section. Other negative values pass the upper bound test
        // below.
        if (sectionId == -1)
            return false;
        // A section exists when its ID indexes the layout's block array; for example, with 5
        // blocks the valid IDs are 0 to 4.
        return sectionId < m_Layout.GetBlocks().Length;
    }

    private readonly Stream m_Stream;
    private readonly AllocationLayout m_Layout;

    /// <summary>
    /// Gets the string table that associates friendly section names with section IDs.
    /// </summary>
    public StringTable3 GetStringTable() => m_StringTable ??= StringTable3.Read(OpenReaderFor(ResourceType.StringTable));

    private StringTable3? m_StringTable;

    /// <summary>
    /// Gets the map of string IDs to strings.
    /// </summary>
    public IDictionary<uint, string> GetNameMap()
    {
        // The map is loaded once and cached; it is read from the named Digest section, so a
        // missing Digest throws InvalidDataException on each call.
        if (m_NameMap == null)
            m_NameMap = StringTableReader.ReadStringTable(OpenReaderFor(ResourceType.Digest));
        return m_NameMap;
    }

    private IDictionary<uint, string>? m_NameMap;

    /// <summary>
    /// Gets the root node.
    /// </summary>
    public ResourceNode2? RootNode
    {
        get
        {
            // The root node is decoded from the TypeInfo section, fixed at section 3, on first
            // access only.
            if (m_RootNode == null)
                m_RootNode = ResourceNode2.Read(OpenReaderFor(ResourceType.TypeInfo));
            return m_RootNode;
        }
    }

    private ResourceNode2? m_RootNode;
}
