/*
 * Parses a managed PE image, either from a file or from a byte array. ParseMetadata checks the
 * DOS, PE and CLI headers, records the section table, reads the debug directory entries and finds
 * the metadata streams by name. It then fixes every heap and coded-index column width and each
 * present table's row offset. The Get/Load pairs build per-table row arrays lazily, seeking to
 * those precomputed offsets. Heap accessors turn heap indices into absolute file offsets,
 * bounds-checked against each stream's size. RVAs are mapped to file offsets through the section
 * table, and ReadManifestEntries separately walks a Win32 resource directory tree inside one named
 * section.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

internal sealed partial class PeMetadataReader : IDisposable
{
    /// <summary>
    /// Set only by the path constructor; Dispose releases it last, after the byte source and image
    /// view that were built on top of it.
    /// </summary>
    FileStream sourceStream;
    ByteSource byteSource;
    AssemblyImage imageView;
    /// <summary>
    /// Reading position over the whole image; heap readers, table loaders and ParseMetadata all
    /// start from it, and SeekTo, SkipDword, SeekRelative and ReadStrongNameBlob move it directly.
    /// </summary>
    ByteStreamView cursor;
    /// <summary>
    /// Taken from the CLI header's fileAlignment slot, then reset to 0 when bit 0x10 of that
    /// header's rvaBase flags is set.
    /// </summary>
    internal int entryPointToken;
    internal int coffCharacteristics;
    /// <summary>
    /// Library when the PE characteristics have bit 0x2000 set; otherwise console application for
    /// subsystem 3, and windows application for any other subsystem.
    /// </summary>
    internal ImageKind imageKind;
    /// <summary>
    /// Built up in ParseMetadata from the CLI flag bits and the PE Machine value; stays at its
    /// default when no branch adds a flag.
    /// </summary>
    internal PlatformFlags corFlags;
    /// <summary>
    /// True when bit 0x10000 of the CLI header's rvaBase flags is set.
    /// </summary>
    internal bool tracksDebugData;
    /// <summary>
    /// File offset of the metadata root; stream headers store offsets relative to it, so every heap
    /// and table address adds this value first.
    /// </summary>
    int metadataOffset;
    /// <summary>
    /// File offset of the CLI header's dataSection data, set only when that directory's size is
    /// positive and otherwise left at 0; ReadStrongNameBlob adds caller offsets to it.
    /// </summary>
    int strongNameOffset;
    /// <summary>
    /// File offset of the section whose title matches a fixed name, or -1 when no section matches;
    /// ReadManifestEntries returns an empty list for -1.
    /// </summary>
    int manifestOffset;
    /// <summary>
    /// Section headers in file order; RvaToOffset, RvaToOffsetWithKind, GetSectionRemaining and
    /// IsOutsideSections all scan this array linearly.
    /// </summary>
    WindowInfo[] sectionHeaders;
    /// <summary>
    /// Stream headers found by name. In each, rangeStart is the offset from metadataOffset and
    /// rangeEnd is the stream's byte size. Any heap may stay null; a missing tables stream aborts
    /// parsing.
    /// </summary>
    MetadataStreamHeader stringHeap;
    MetadataStreamHeader userStringHeap;
    MetadataStreamHeader blobHeap;
    MetadataStreamHeader guidHeap;
    MetadataStreamHeader tablesHeap;
    internal TablesStreamHeader tablesHeader;
    DebugDirectoryEntry[] resources;
    internal string moduleName;
    /// <summary>
    /// majorVersion, minorVersion and headerFlags receive the PE header's DllCharacteristics,
    /// MajorLinkerVersion and MinorLinkerVersion, in that order.
    /// </summary>
    internal ushort majorVersion;
    internal int minorVersion;
    internal int headerFlags;
    /// <summary>
    /// Schema version of the tables stream; it decides the HasCustomAttribute width and the
    /// GenericParam row layout.
    /// </summary>
    internal int tableMajorVersion;
    internal int tableMinorVersion;
    /// <summary>
    /// Column widths in bytes, always 2 or 4. Heap index widths come from the heap-size flag bits,
    /// and coded-index widths from the row counts of the tables each coded index can point to.
    /// </summary>
    int blobIndexSize;
    int hasConstantIndexSize;
    int hasCustomAttributeIndexSize;
    int customAttributeTypeIndexSize;
    int hasDeclSecurityIndexSize;
    int hasFieldMarshalIndexSize;
    int guidIndexSize;
    int hasSemanticsIndexSize;
    int implementationIndexSize;
    int methodDefOrRefIndexSize;
    int memberRefParentIndexSize;
    int memberForwardedIndexSize;
    int typeDefOrRefIndexSize;
    int typeOrMethodDefIndexSize;
    int resolutionScopeIndexSize;
    int stringIndexSize;
    /// <summary>
    /// One entry per table id, 45 in all, indexed by TableId; tables absent from the valid mask
    /// stay 0.
    /// </summary>
    int[] tableRowCounts;
    /// <summary>
    /// Width of a plain index into each table: 4 when that table has 65536 or more rows, otherwise
    /// 2. Absent tables also get 2.
    /// </summary>
    int[] tableIndexSizes;
    /// <summary>
    /// Absolute file offset of each table's first row; empty tables keep 0, and their loaders
    /// return before seeking.
    /// </summary>
    int[] tableOffsets;
    /// <summary>
    /// Raw bytes of the CLI header's relocSection directory, or null when its size is not positive
    /// or every byte is zero.
    /// </summary>
    internal byte[] strongNameSignature;
    /// <summary>
    /// Row caches, each filled on the first call of its Get method. Null means not yet loaded; an
    /// empty array means the table has no rows.
    /// </summary>
    Box[] assemblies;
    Grid[] assemblyRefs;
    Color3[] classLayouts;
    DateParts[] constants;
    Triple[] customAttributes;
    ModuleEntry[] declSecurities;
    Range[] eventMaps;
    Ordinal2[] eventPtrs;
    Size3[] events;
    Margins[] exportedTypes;
    Texture[] fields;
    OffsetPair[] fieldLayouts;
    Interval2[] fieldMarshals;
    FieldPtrEntry[] fieldPtrs;
    Span2[] fieldRvas;
    Chunk[] files;
    FileEntry2[] genericParams;
    Limits[] genericParamConstraints;
    Bounds4[] implMaps;
    InterfaceImplEntry[] interfaceImpls;
    Slot[] manifestResources;
    Batch2[] memberRefs;
    Node[] methods;
    Handle2[] methodPtrs;
    Extent3[] methodImpls;
    Link[] methodSemantics;
    TokenEntry[] methodSpecs;
    Timing[] modules;
    Indexed[] moduleRefs;
    Offset[] nestedClasses;
    Size3Int[] parameters;
    Counter[] paramPtrs;
    Segment[] properties;
    PointPair[] propertyMaps;
    Position[] propertyPtrs;
    Token[] standAloneSigs;
    RenderState[] typeDefs;
    Viewport[] typeRefs;
    Batch[] typeSpecs;
    /// <summary>
    /// Cached empty array returned by GetEmptyBlob and by ReadBlob for index 0 when there is no
    /// blob heap.
    /// </summary>
    byte[] emptyBlob;
    /// <summary>
    /// Image length used as the upper bound when validating that the tables stream lies inside the
    /// image.
    /// </summary>
    long imageLength;

    /// <summary>
    /// Opens the file, wraps its whole length in a byte source and parses all headers immediately.
    /// The checked cast throws OverflowException for files longer than int.MaxValue bytes.
    /// </summary>
    internal PeMetadataReader(string path)
    {
        try
        {
            sourceStream = File.OpenRead(path);
            byteSource = new FileByteSource(sourceStream, 0L, checked((int)sourceStream.Length), false);
            imageView = byteSource.OpenImage();
            cursor = new ByteStreamView(imageView, 0, imageView.GetLength());
            imageLength = imageView.GetLength();
            ParseMetadata();
        }
        catch
        {
            // Dispose null-checks each resource, so it can release whatever was opened before the
            // failure; throw then rethrows the original exception with its stack intact.
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Parses an in-memory image. The opened image is reached only through cursor and is not stored
    /// in imageView, and no stream or byte source is created.
    /// </summary>
    internal PeMetadataReader(byte[] image)
    {
        AssemblyImage assemblyImage = new BytePayload(new ReadOnlyMemory<byte>(image)).OpenImage();
        cursor = new ByteStreamView(assemblyImage, 0, assemblyImage.GetLength());
        imageLength = assemblyImage.GetLength();
        ParseMetadata();
    }

    /// <summary>
    /// Debug directory entries read during parsing, never null after construction: an empty array
    /// when the directory size is zero. The stored array itself is returned.
    /// </summary>
    internal DebugDirectoryEntry[] GetResources()
    {
        return resources;
    }

    void SetResources(DebugDirectoryEntry[] value)
    {
        resources = value;
    }

    /// <summary>
    /// Returns a clone, so callers cannot alter the counts the loaders and offset tables depend on.
    /// </summary>
    internal int[] GetTableRowCounts()
    {
        return (int[])tableRowCounts.Clone();
    }

    /// <summary>
    /// Releases the image view, byte source and file stream in that order, and nulls each so
    /// repeated calls are harmless. It also clears the parse results; lazy loaders read
    /// tableRowCounts and tableOffsets, so tables must be requested before Dispose.
    /// </summary>
    public void Dispose()
    {
        if (imageView != null)
        {
            imageView.Dispose();
            imageView = null;
        }
        if (byteSource != null)
        {
            byteSource.Dispose();
            byteSource = null;
        }
        if (sourceStream != null)
        {
            sourceStream.Dispose();
            sourceStream = null;
        }
        sectionHeaders = null;
        stringHeap = null;
        userStringHeap = null;
        blobHeap = null;
        guidHeap = null;
        tablesHeap = null;
        tablesHeader = null;
        moduleName = null;
        tableRowCounts = null;
        tableIndexSizes = null;
        tableOffsets = null;
        strongNameSignature = null;
    }

    /// <summary>
    /// Loads the Assembly table on first use and returns the cached array afterwards. Every Get
    /// method below follows the same pattern, and each returns the cache itself rather than a copy.
    /// </summary>
    internal Box[] GetAssemblies()
    {
        if (assemblies == null)
            LoadAssemblies();
        return assemblies;
    }

    internal Grid[] GetAssemblyRefs()
    {
        if (assemblyRefs == null)
            LoadAssemblyRefs();
        return assemblyRefs;
    }

    internal Color3[] GetClassLayouts()
    {
        if (classLayouts == null)
            LoadClassLayouts();
        return classLayouts;
    }

    internal DateParts[] GetConstants()
    {
        if (constants == null)
            LoadConstants();
        return constants;
    }

    internal Triple[] GetCustomAttributes()
    {
        if (customAttributes == null)
            LoadCustomAttributes();
        return customAttributes;
    }

    internal ModuleEntry[] GetDeclSecurities()
    {
        if (declSecurities == null)
            LoadDeclSecurities();
        return declSecurities;
    }

    internal Range[] GetEventMaps()
    {
        if (eventMaps == null)
            LoadEventMaps();
        return eventMaps;
    }

    internal Ordinal2[] GetEventPtrs()
    {
        if (eventPtrs == null)
            LoadEventPtrs();
        return eventPtrs;
    }

    internal Size3[] GetEvents()
    {
        if (events == null)
            LoadEvents();
        return events;
    }

    internal Margins[] GetExportedTypes()
    {
        if (exportedTypes == null)
            LoadExportedTypes();
        return exportedTypes;
    }

    internal Texture[] GetFields()
    {
        if (fields == null)
            LoadFields();
        return fields;
    }

    internal OffsetPair[] GetFieldLayouts()
    {
        if (fieldLayouts == null)
            LoadFieldLayouts();
        return fieldLayouts;
    }

    internal Interval2[] GetFieldMarshals()
    {
        if (fieldMarshals == null)
            LoadFieldMarshals();
        return fieldMarshals;
    }

    internal FieldPtrEntry[] GetFieldPtrs()
    {
        if (fieldPtrs == null)
            LoadFieldPtrs();
        return fieldPtrs;
    }

    internal Span2[] GetFieldRvas()
    {
        if (fieldRvas == null)
            LoadFieldRvas();
        return fieldRvas;
    }

    internal Chunk[] GetFiles()
    {
        if (files == null)
            LoadFiles();
        return files;
    }

    internal FileEntry2[] GetGenericParams()
    {
        if (genericParams == null)
            LoadGenericParams();
        return genericParams;
    }

    internal Limits[] GetGenericParamConstraints()
    {
        if (genericParamConstraints == null)
            LoadGenericParamConstraints();
        return genericParamConstraints;
    }

    internal Bounds4[] GetImplMaps()
    {
        if (implMaps == null)
            LoadImplMaps();
        return implMaps;
    }

    internal InterfaceImplEntry[] GetInterfaceImpls()
    {
        if (interfaceImpls == null)
            LoadInterfaceImpls();
        return interfaceImpls;
    }

    internal Slot[] GetManifestResources()
    {
        if (manifestResources == null)
            LoadManifestResources();
        return manifestResources;
    }

    internal Batch2[] GetMemberRefs()
    {
        if (memberRefs == null)
            LoadMemberRefs();
        return memberRefs;
    }

    internal Node[] GetMethods()
    {
        if (methods == null)
            LoadMethods();
        return methods;
    }

    internal Extent3[] GetMethodImpls()
    {
        if (methodImpls == null)
            LoadMethodImpls();
        return methodImpls;
    }

    internal Handle2[] GetMethodPtrs()
    {
        if (methodPtrs == null)
            LoadMethodPtrs();
        return methodPtrs;
    }

    internal Link[] GetMethodSemantics()
    {
        if (methodSemantics == null)
            LoadMethodSemantics();
        return methodSemantics;
    }

    internal TokenEntry[] GetMethodSpecs()
    {
        if (methodSpecs == null)
            LoadMethodSpecs();
        return methodSpecs;
    }

    internal Timing[] GetModules()
    {
        if (modules == null)
            LoadModules();
        return modules;
    }

    internal Indexed[] GetModuleRefs()
    {
        if (moduleRefs == null)
            LoadModuleRefs();
        return moduleRefs;
    }

    internal Offset[] GetNestedClasses()
    {
        if (nestedClasses == null)
            LoadNestedClasses();
        return nestedClasses;
    }

    internal Size3Int[] GetParams()
    {
        if (parameters == null)
            LoadParams();
        return parameters;
    }

    internal Counter[] GetParamPtrs()
    {
        if (paramPtrs == null)
            LoadParamPtrs();
        return paramPtrs;
    }

    internal Segment[] GetProperties()
    {
        if (properties == null)
            LoadProperties();
        return properties;
    }

    internal PointPair[] GetPropertyMaps()
    {
        if (propertyMaps == null)
            LoadPropertyMaps();
        return propertyMaps;
    }

    internal Position[] GetPropertyPtrs()
    {
        if (propertyPtrs == null)
            LoadPropertyPtrs();
        return propertyPtrs;
    }

    internal Token[] GetStandAloneSigs()
    {
        if (standAloneSigs == null)
            LoadStandAloneSigs();
        return standAloneSigs;
    }

    internal RenderState[] GetTypeDefs()
    {
        if (typeDefs == null)
            LoadTypeDefs();
        return typeDefs;
    }

    internal Viewport[] GetTypeRefs()
    {
        if (typeRefs == null)
            LoadTypeRefs();
        return typeRefs;
    }

    internal Batch[] GetTypeSpecs()
    {
        if (typeSpecs == null)
            LoadTypeSpecs();
        return typeSpecs;
    }

    /// <summary>
    /// Moves the shared cursor; the next ReadByte, ReadInt, ReadInt16 or ReadUInt16 call reads from
    /// the new position.
    /// </summary>
    internal void SeekTo(int offset)
    {
        cursor.Seek(offset);
    }

    /// <summary>
    /// Advances the shared cursor by four bytes without returning them.
    /// </summary>
    internal void SkipDword()
    {
        cursor.Skip(4);
    }

    internal void SeekRelative(int delta)
    {
        cursor.Move(delta);
    }

    /// <summary>
    /// When there is no blob heap, index 0 yields the cached empty array instead of failing.
    /// Otherwise the compressed length at the heap offset gives the byte count: a single prefix
    /// byte 0x03 reads the three bytes after it.
    /// </summary>
    internal byte[] ReadBlob(int index)
    {
        if (blobHeap == null && index == 0)
            return GetEmptyBlob();
        ByteStreamView view = cursor;
        view.Seek(BlobHeapOffset(index));
        return view.ReadBytes(view.ReadCompressedInt32());
    }

    /// <summary>
    /// Positions past the blob's compressed length prefix and returns a reader starting at the blob
    /// content. The length is discarded, so callers that need it use OpenBlobReaderWithLength.
    /// </summary>
    internal ByteStreamView OpenBlobReader(int index)
    {
        ByteStreamView view = cursor;
        view.Seek(BlobHeapOffset(index));
        view.ReadCompressedInt32();
        return new ByteStreamView(view);
    }

    /// <summary>
    /// Same as OpenBlobReader, but reports the decoded length prefix through length so the caller
    /// can bound its reads.
    /// </summary>
    internal ByteStreamView OpenBlobReaderWithLength(int index, out int length)
    {
        ByteStreamView view = cursor;
        view.Seek(BlobHeapOffset(index));
        length = view.ReadCompressedInt32();
        return new ByteStreamView(view);
    }

    /// <summary>
    /// GUID indices are 1-based and step by 16 bytes. Index 3 gives end 48 and seeks to rangeStart
    /// + 32; index 0 or below fails the end &lt; 16 check, and so does any index whose last byte
    /// would pass the stream size.
    /// </summary>
    internal Guid ReadGuid(int index)
    {
        int end = index * 16;
        if (end < 16 || guidHeap.rangeEnd < end)
            throw new ArgumentOutOfRangeException(StringTable2.Get(1681058026), ErrorMessages.GuidIndexOutOfRange());
        ByteStreamView view = cursor;
        view.Seek(metadataOffset + guidHeap.rangeStart + end - 16);
        return new Guid(view.ReadBytes(16));
    }

    /// <summary>
    /// Despite its parameter name, the argument is an RVA: it is mapped through the section table
    /// to a file offset before the byte is read.
    /// </summary>
    internal byte ReadByteAtIndex(int rva)
    {
        ByteStreamView view = cursor;
        view.Seek(RvaToOffset(rva));
        return view.ReadByte();
    }

    internal ByteStreamView CloneCursor()
    {
        return new ByteStreamView(cursor);
    }

    /// <summary>
    /// Returns a reader at the file offset for rva and reports, through kind, whether the
    /// containing section's title matched one of two fixed names (Code, Data) or neither (None).
    /// </summary>
    internal ByteStreamView OpenCodedIndexReader(int rva, out SectionKind kind)
    {
        var view = new ByteStreamView(cursor);
        view.Seek(RvaToOffsetWithKind(rva, out kind));
        return view;
    }

    internal byte ReadByte()
    {
        return cursor.ReadByte();
    }

    /// <summary>
    /// Returns the cursor's current position; ReadInt is the member that reads a 32-bit value from
    /// the cursor.
    /// </summary>
    internal int ReadInt32()
    {
        return cursor.GetPosition();
    }

    internal int ReadInt()
    {
        return cursor.ReadInt32();
    }

    internal short ReadInt16()
    {
        return cursor.ReadInt16();
    }

    internal ushort ReadUInt16()
    {
        return cursor.ReadUInt16();
    }

    /// <summary>
    /// Decodes only the compressed length prefix of the blob at index, not its content.
    /// </summary>
    internal int ReadUnsignedAt(int index)
    {
        ByteStreamView view = cursor;
        view.Seek(BlobHeapOffset(index));
        return view.ReadCompressedInt32();
    }

    /// <summary>
    /// The index is a byte offset into the string heap, valid from 0 up to the heap size minus one.
    /// Bytes from that point up to a null terminator are decoded as UTF-8.
    /// </summary>
    internal string ReadStringFromHeap(int index)
    {
        if (index < 0 || stringHeap.rangeEnd <= index)
            throw new ArgumentOutOfRangeException(StringTable2.Get(1681057823), ErrorMessages.StringIndexOutOfRange());
        ByteStreamView view = cursor;
        view.Seek(metadataOffset + stringHeap.rangeStart + index);
        return view.ReadNullTerminatedUtf8();
    }

    /// <summary>
    /// The compressed length counts bytes, and length / 2 UTF-16 characters are read. A length of 7
    /// reads 3 characters and leaves the seventh byte unread.
    /// </summary>
    internal string ReadUserString(int index)
    {
        if (index < 0 || userStringHeap.rangeEnd <= index)
            throw new ArgumentOutOfRangeException(StringTable2.Get(1681057796), ErrorMessages.UserStringIndexOutOfRange());
        ByteStreamView view = cursor;
        view.Seek(metadataOffset + userStringHeap.rangeStart + index);
        int length = view.ReadCompressedInt32();
        return view.ReadUtf16(length / 2);
    }

    /// <summary>
    /// Decodes a blob as UTF-16 the same way as ReadUserString, but its range check comes from
    /// BlobHeapOffset.
    /// </summary>
    internal string ReadBlobString(int index)
    {
        ByteStreamView view = cursor;
        view.Seek(BlobHeapOffset(index));
        int length = view.ReadCompressedInt32();
        return view.ReadUtf16(length / 2);
    }

    /// <summary>
    /// Reads a Constant table value. The length prefix is consumed first so the value read starts
    /// at the blob content; only the String case uses the length, the numeric cases read their
    /// fixed size, and Class returns null.
    /// </summary>
    internal object ReadConstant(int type, int blobIndex)
    {
        ByteStreamView view = cursor;
        view.Seek(BlobHeapOffset(blobIndex));
        int length = view.ReadCompressedInt32();
        // Only the low byte of type selects the case; any value without a matching ConstantType
        // throws MetadataFormatException.
        switch ((ConstantType)(byte)type)
        {
            case ConstantType.Boolean:
                return view.ReadBoolean();
            case ConstantType.Char:
                return (char)view.ReadUInt16();
            case ConstantType.Double:
                return view.ReadDouble();
            case ConstantType.Single:
                return view.ReadSingle();
            case ConstantType.Int16:
                return view.ReadInt16();
            case ConstantType.Int32:
                return view.ReadInt32();
            case ConstantType.Int64:
                return view.ReadInt64();
            case ConstantType.SByte:
                return view.ReadSByte();
            case ConstantType.UInt16:
                return view.ReadUInt16();
            case ConstantType.UInt32:
                return view.ReadUInt32();
            case ConstantType.UInt64:
                return view.ReadUInt64();
            case ConstantType.Byte:
                return view.ReadByte();
            case ConstantType.Class:
                return null;
            case ConstantType.String:
                return view.ReadUtf16(length / 2);
            default:
                throw new MetadataFormatException(ErrorMessages.UnknownConstantType());
        }
    }

    /// <summary>
    /// Unlike the heap readers, this seeks the shared cursor itself. The entry at strongNameOffset
    /// + offset is a 32-bit byte count followed by that many bytes.
    /// </summary>
    internal byte[] ReadStrongNameBlob(int offset)
    {
        cursor.Seek(strongNameOffset + offset);
        int length = cursor.ReadInt32();
        return cursor.ReadBytes(length);
    }

    /// <summary>
    /// Validates the index against the blob heap size and turns it into an absolute file offset:
    /// metadataOffset 0x300, rangeStart 0x1200 and index 5 give 0x1505.
    /// </summary>
    int BlobHeapOffset(int index)
    {
        if (index < 0 || blobHeap.rangeEnd <= index)
            throw new ArgumentOutOfRangeException(StringTable2.Get(1681057801), ErrorMessages.BlobIndexOutOfRange());
        return metadataOffset + blobHeap.rangeStart + index;
    }

    /// <summary>
    /// The order matters. Sections must be read before any RVA is converted, metadataOffset must be
    /// set before heap or table addresses are formed, and every index width must be known before
    /// the table offsets are summed.
    /// </summary>
    void ParseMetadata()
    {
        ByteStreamView view = cursor;
        view.Seek(0);
        // CheckDosHeader leaves the view at the PE header offset, where ReadPeHeader expects to
        // start.
        CheckDosHeader(view);

        PeHeader2 peHeader = ReadPeHeader(view);
        // These header values go to majorVersion, minorVersion, headerFlags and
        // coffCharacteristics as the assignments show; keep the pairing when changing either side.
        majorVersion = peHeader.DllCharacteristics;
        minorVersion = peHeader.MajorLinkerVersion;
        headerFlags = peHeader.MinorLinkerVersion;
        coffCharacteristics = peHeader.FileAlignment;
        if ((peHeader.Characteristics & 0x2000) != 0)
            imageKind = ImageKind.Library;
        else
            imageKind = peHeader.Subsystem == 3 ? ImageKind.ConsoleApplication : ImageKind.WindowsApplication;

        // Section headers are read straight after the sixteen data directories consumed by
        // ReadPeHeader; the code does not seek by SizeOfOptionalHeader.
        int sectionCount = peHeader.NumberOfSections;
        WindowInfo[] sections = sectionHeaders = new WindowInfo[sectionCount];
        int resourceSectionIndex = -1;
        for (int i = 0; i < sectionCount; i++)
        {
            sections[i] = ReadSectionHeader(view);
            // When several sections carry the matching title, the loop keeps the last one.
            if (sections[i].Title == StringTable2.Get(1680989053))
                resourceSectionIndex = i;
        }
        // The section's Height, its fourth 32-bit field, is used as a file offset for the resource
        // directory walk.
        if (resourceSectionIndex >= 0)
            manifestOffset = sections[resourceSectionIndex].Height;
        else
            manifestOffset = -1;

        // Y is the debug directory size in bytes and X its RVA; a zero size leaves an empty array
        // instead of seeking.
        if (peHeader.DebugDirectory.Y > 0)
        {
            view.Seek(RvaToOffset(peHeader.DebugDirectory.X));
            // ToArray enumerates the sequence at once, before view is moved again for the CLI
            // header.
            SetResources(ReadResources(view, peHeader.DebugDirectory.Y).ToArray());
        }
        else
        {
            SetResources(Array.Empty<DebugDirectoryEntry>());
        }

        // An RVA outside every section makes RvaToOffset throw MetadataFormatException, so a
        // missing CLI header fails here.
        view.Seek(RvaToOffset(peHeader.ClrRuntimeHeader.X));
        PeHeader corHeader = ReadCorHeader(view);
        entryPointToken = corHeader.fileAlignment;
        // Bit 0x1 sets ILonly by assignment; corFlags is otherwise still at its default here, and
        // later flags are OR-ed in.
        if ((corHeader.rvaBase & 1) != 0)
            corFlags = PlatformFlags.ILonly;
        // With bit 0x10 set, entryPointToken is cleared to 0 even though a value was read.
        if ((corHeader.rvaBase & 0x10) != 0)
            entryPointToken = 0;

        // Known machine types set their architecture flags directly: 0x200, 0x8664 and 0xAA64 also
        // require 64 bits, while 0x1C4 only adds ArmV7.
        switch (peHeader.Machine)
        {
            case 0x200:
                corFlags |= PlatformFlags.Requires64bits | PlatformFlags.Ia64;
                break;
            case 0x8664:
                corFlags |= PlatformFlags.Requires64bits | PlatformFlags.Amd64;
                break;
            case 0x1C4:
                corFlags |= PlatformFlags.ArmV7;
                break;
            case 0xAA64:
                corFlags |= PlatformFlags.Requires64bits | PlatformFlags.Arm64;
                break;
            default:
                // For any other machine, a PE32+ image (magic 0x20B) requires 64 bits. Only PE32
                // images consult the 32-bit flag bits 0x2 and 0x20000.
                if (peHeader.Magic == 0x20B)
                {
                    corFlags |= PlatformFlags.Requires64bits;
                }
                else
                {
                    if ((corHeader.rvaBase & 2) != 0)
                        corFlags |= PlatformFlags.Requires32bits;
                    if ((corHeader.rvaBase & 0x20000) != 0)
                        corFlags |= PlatformFlags.Prefers32bits;
                }
                break;
        }
        tracksDebugData = (corHeader.rvaBase & 0x10000) != 0;

        // strongNameOffset keeps 0 when the dataSection directory is empty; callers of
        // ReadStrongNameBlob then read relative to the file start.
        if (corHeader.dataSection.Y > 0)
            strongNameOffset = RvaToOffset(corHeader.dataSection.X);

        // An all-zero signature block is dropped to null, so consumers see either real signature
        // bytes or null.
        int signatureSize = corHeader.relocSection.Y;
        if (signatureSize > 0)
        {
            view.Seek(RvaToOffset(corHeader.relocSection.X));
            strongNameSignature = view.ReadBytes(signatureSize);
            bool allZero = true;
            for (int i = 0; i < signatureSize; i++)
            {
                if (strongNameSignature[i] != 0)
                    allZero = false;
            }
            if (allZero)
                strongNameSignature = null;
        }

        // metadataOffset is assigned here, before any heap or table address is computed, because
        // all of them add it.
        int metadataStart = metadataOffset = RvaToOffset(corHeader.textSection.X);
        view.Seek(metadataStart);
        MetadataRoot2 root = ReadMetadataRoot(view);
        // The metadata root's version string is what ends up in moduleName.
        moduleName = root.Version;
        // Streams are matched against fixed names; unmatched streams are ignored, and with
        // duplicate names the last header wins. The tables stream accepts either of two names.
        foreach (MetadataStreamHeader stream in root.Streams)
        {
            string name = stream.rangeLabel;
            if (name == StringTable2.Get(1680947773))
                stringHeap = stream;
            else if (name == StringTable2.Get(1680947758))
                userStringHeap = stream;
            else if (name == StringTable2.Get(1680947800))
                blobHeap = stream;
            else if (name == StringTable2.Get(1680947796))
                guidHeap = stream;
            else if (name == StringTable2.Get(1680892288) || name == StringTable2.Get(1680892343))
                tablesHeap = stream;
        }
        // Only the tables stream is mandatory; a missing string, blob, GUID or user-string heap
        // surfaces later, when an accessor for it is called.
        if (tablesHeap == null)
            throw new MetadataFormatException(ErrorMessages.MissingTablesStream());

        // The tables stream header starts at its stream offset from the metadata root.
        view.Seek(metadataStart + tablesHeap.rangeStart);
        TablesStreamHeader header = tablesHeader = ReadTablesHeader(view);
        tableMajorVersion = header.Kind;
        tableMinorVersion = header.Level;

        int[] rowCounts = tableRowCounts = new int[45];
        int[] indexSizes = tableIndexSizes = new int[45];
        // The valid mask is walked from bit 0 upward, and each set bit consumes the next row count
        // in order. Mask 0b101 gives table 0 the first count and table 2 the second, while table 1
        // stays 0.
        long validMask = header.Offset;
        int[] presentRowCounts = header.Indices;
        int next = 0;
        for (int table = 0; table < 45; table++)
        {
            if (validMask % 2L == 1L)
            {
                int count = rowCounts[table] = presentRowCounts[next++];
                // A table of 70000 rows needs 4-byte indices; 65535 rows still fit in 2.
                indexSizes[table] = count < 65536 ? 2 : 4;
            }
            else
            {
                indexSizes[table] = 2;
            }
            validMask /= 2L;
        }

        // Heap-size flag bits: 0x1 widens string indices, 0x2 GUID indices and 0x4 blob indices to
        // 4 bytes.
        int blobSize = blobIndexSize = (header.Mode & 4) == 0 ? 2 : 4;
        // A coded index spends low bits on a tag naming the target table, leaving fewer bits for
        // the row. With three targets and a 2-bit tag, 2 bytes hold rows below 65536 / 4 = 16384;
        // any target reaching 16384 rows forces 4 bytes.
        int hasConstantSize = hasConstantIndexSize =
            rowCounts[8] < 16384 && rowCounts[4] < 16384 && rowCounts[23] < 16384 ? 2 : 4;
        int hasCustomAttributeSize;
        // HasCustomAttribute uses a 5-bit tag, so the limit is 65536 / 32 = 2048 rows. Schemas
        // newer than 1.0 add tables 42, 43 and 44 to the target list.
        if (tableMajorVersion > 1 || tableMinorVersion > 0)
        {
            hasCustomAttributeSize = hasCustomAttributeIndexSize =
                rowCounts[6] < 2048 && rowCounts[4] < 2048 && rowCounts[1] < 2048 && rowCounts[2] < 2048 &&
                rowCounts[8] < 2048 && rowCounts[9] < 2048 && rowCounts[10] < 2048 && rowCounts[0] < 2048 &&
                rowCounts[14] < 2048 && rowCounts[23] < 2048 && rowCounts[20] < 2048 && rowCounts[17] < 2048 &&
                rowCounts[26] < 2048 && rowCounts[27] < 2048 && rowCounts[32] < 2048 && rowCounts[38] < 2048 &&
                rowCounts[39] < 2048 && rowCounts[40] < 2048 && rowCounts[42] < 2048 && rowCounts[43] < 2048 &&
                rowCounts[44] < 2048 ? 2 : 4;
        }
        else
        {
            hasCustomAttributeSize = hasCustomAttributeIndexSize =
                rowCounts[6] < 2048 && rowCounts[4] < 2048 && rowCounts[1] < 2048 && rowCounts[2] < 2048 &&
                rowCounts[8] < 2048 && rowCounts[9] < 2048 && rowCounts[10] < 2048 && rowCounts[0] < 2048 &&
                rowCounts[14] < 2048 && rowCounts[23] < 2048 && rowCounts[20] < 2048 && rowCounts[17] < 2048 &&
                rowCounts[26] < 2048 && rowCounts[27] < 2048 && rowCounts[32] < 2048 && rowCounts[38] < 2048 &&
                rowCounts[39] < 2048 && rowCounts[40] < 2048 ? 2 : 4;
        }
        // Two targets but a 3-bit tag, so each must stay below 8192 rows for 2-byte columns.
        int customAttributeTypeSize = customAttributeTypeIndexSize =
            rowCounts[6] < 8192 && rowCounts[10] < 8192 ? 2 : 4;
        int hasDeclSecuritySize = hasDeclSecurityIndexSize =
            rowCounts[2] < 16384 && rowCounts[6] < 16384 && rowCounts[32] < 16384 ? 2 : 4;
        // Single-bit tags, as here and in HasSemantics, MethodDefOrRef, MemberForwarded and
        // TypeOrMethodDef, leave 15 bits, so the limit is 32768 rows.
        int hasFieldMarshalSize = hasFieldMarshalIndexSize =
            rowCounts[4] < 32768 && rowCounts[8] < 32768 ? 2 : 4;
        int guidSize = guidIndexSize = (header.Mode & 2) == 0 ? 2 : 4;
        int hasSemanticsSize = hasSemanticsIndexSize =
            rowCounts[20] < 32768 && rowCounts[23] < 32768 ? 2 : 4;
        int implementationSize = implementationIndexSize =
            rowCounts[38] < 16384 && rowCounts[35] < 16384 && rowCounts[39] < 16384 ? 2 : 4;
        int methodDefOrRefSize = methodDefOrRefIndexSize =
            rowCounts[6] < 32768 && rowCounts[10] < 32768 ? 2 : 4;
        // MemberRefParent has five targets and a 3-bit tag, giving the 8192-row limit.
        int memberRefParentSize = memberRefParentIndexSize =
            rowCounts[2] < 8192 && rowCounts[1] < 8192 && rowCounts[26] < 8192 && rowCounts[6] < 8192 &&
            rowCounts[27] < 8192 ? 2 : 4;
        int memberForwardedSize = memberForwardedIndexSize =
            rowCounts[4] < 32768 && rowCounts[6] < 32768 ? 2 : 4;
        int typeOrMethodDefSize = typeOrMethodDefIndexSize =
            rowCounts[2] < 32768 && rowCounts[6] < 32768 ? 2 : 4;
        int typeDefOrRefSize = typeDefOrRefIndexSize =
            rowCounts[2] < 16384 && rowCounts[1] < 16384 && rowCounts[27] < 16384 ? 2 : 4;
        // ResolutionScope has four targets with a 2-bit tag, so each must stay below 16384 rows.
        int resolutionScopeSize = resolutionScopeIndexSize =
            rowCounts[0] < 16384 && rowCounts[26] < 16384 && rowCounts[35] < 16384 && rowCounts[1] < 16384 ? 2 : 4;
        int stringSize = stringIndexSize = (header.Mode & 1) == 0 ? 2 : 4;

        // The tables stream's end in the file, as a long so the sum cannot wrap; offsets and row
        // totals are checked against it below.
        long tablesEnd = (long)metadataOffset + tablesHeap.rangeStart + tablesHeap.rangeEnd;
        if (tablesHeap.rangeStart < 0 || tablesHeap.rangeEnd < 0 || tablesEnd > imageLength)
            throw new BadImageFormatException("The metadata tables stream lies outside the image.");

        int[] offsets = tableOffsets = new int[45];
        // Checked arithmetic turns any overflow in rows * rowSize or in the running offset into an
        // OverflowException instead of a wrapped offset.
        checked
        {
            // Rows start after the 24-byte fixed header (reserved, versions, heap flags, padding
            // byte and two 64-bit masks) plus 4 bytes per present count: ten present tables put
            // the first row 64 bytes into the stream.
            int offset = metadataOffset + tablesHeap.rangeStart + 24 + presentRowCounts.Length * 4;
            for (int table = 0; table < 45; table++)
            {
                int rows = rowCounts[table];
                // Empty tables take no space and keep offset 0.
                if (rows == 0)
                    continue;
                // A pre-check that rejects negative counts and counts larger than the remaining
                // bytes before the multiplication, even if every row were a single byte.
                if (rows < 0 || rows > tablesEnd - offset)
                    throw new BadImageFormatException("A metadata table row count exceeds the tables stream.");

                offsets[table] = offset;
                // Each case's row size must match the column order and widths its Load method
                // reads. With 2-byte heaps, for example, a Module row is 2 + 2 + 3 × 2 = 10 bytes.
                switch ((TableId)table)
                {
                    case TableId.Module:
                        offset += rows * (2 + stringSize + 3 * guidSize);
                        break;
                    case TableId.TypeRef:
                        offset += rows * (resolutionScopeSize + 2 * stringSize);
                        break;
                    case TableId.TypeDef:
                        // TypeDef rows hold a 4-byte flags word, two string indices, a
                        // TypeDefOrRef coded index and plain Field and Method indices; with all
                        // 2-byte widths that is 14 bytes.
                        offset += rows * (4 + 2 * stringSize + typeDefOrRefSize + indexSizes[(int)TableId.Field] + indexSizes[(int)TableId.Method]);
                        break;
                    case TableId.FieldPtr:
                        offset += rows * indexSizes[(int)TableId.Field];
                        break;
                    case TableId.Field:
                        offset += rows * (2 + stringSize + blobSize);
                        break;
                    case TableId.MethodPtr:
                        offset += rows * indexSizes[(int)TableId.Method];
                        break;
                    case TableId.Method:
                        offset += rows * (8 + stringSize + blobSize + indexSizes[(int)TableId.Param]);
                        break;
                    case TableId.ParamPtr:
                        offset += rows * indexSizes[(int)TableId.Param];
                        break;
                    case TableId.Param:
                        offset += rows * (4 + stringSize);
                        break;
                    case TableId.InterfaceImpl:
                        offset += rows * (indexSizes[(int)TableId.TypeDef] + typeDefOrRefSize);
                        break;
                    case TableId.MemberRef:
                        offset += rows * (memberRefParentSize + stringSize + blobSize);
                        break;
                    case TableId.Constant:
                        offset += rows * (2 + hasConstantSize + blobSize);
                        break;
                    case TableId.CustomAttribute:
                        offset += rows * (hasCustomAttributeSize + customAttributeTypeSize + blobSize);
                        break;
                    case TableId.FieldMarshal:
                        offset += rows * (hasFieldMarshalSize + blobSize);
                        break;
                    case TableId.DeclSecurity:
                        offset += rows * (2 + hasDeclSecuritySize + blobSize);
                        break;
                    case TableId.ClassLayout:
                        offset += rows * (6 + indexSizes[(int)TableId.TypeDef]);
                        break;
                    case TableId.FieldLayout:
                        offset += rows * (4 + indexSizes[(int)TableId.Field]);
                        break;
                    case TableId.StandAloneSig:
                        offset += rows * blobSize;
                        break;
                    case TableId.EventMap:
                        offset += rows * (indexSizes[(int)TableId.TypeDef] + indexSizes[(int)TableId.Event]);
                        break;
                    case TableId.EventPtr:
                        offset += rows * indexSizes[(int)TableId.Event];
                        break;
                    case TableId.Event:
                        offset += rows * (2 + stringSize + typeDefOrRefSize);
                        break;
                    case TableId.PropertyMap:
                        offset += rows * (indexSizes[(int)TableId.TypeDef] + indexSizes[(int)TableId.Property]);
                        break;
                    case TableId.PropertyPtr:
                        offset += rows * indexSizes[(int)TableId.Property];
                        break;
                    case TableId.Property:
                        offset += rows * (2 + stringSize + blobSize);
                        break;
                    case TableId.MethodSemantics:
                        offset += rows * (2 + indexSizes[(int)TableId.Method] + hasSemanticsSize);
                        break;
                    case TableId.MethodImpl:
                        offset += rows * (indexSizes[(int)TableId.TypeDef] + 2 * methodDefOrRefSize);
                        break;
                    case TableId.ModuleRef:
                        offset += rows * stringSize;
                        break;
                    case TableId.TypeSpec:
                        offset += rows * blobSize;
                        break;
                    case TableId.ImplMap:
                        offset += rows * (2 + memberForwardedSize + stringSize + indexSizes[(int)TableId.ModuleRef]);
                        break;
                    case TableId.FieldRva:
                        offset += rows * (4 + indexSizes[(int)TableId.Field]);
                        break;
                    // EncLog and EncMap tables are rejected outright; an image containing either
                    // cannot be parsed.
                    case TableId.EncLog:
                        throw new MetadataFormatException(ErrorMessages.EncLogTableNotSupported());
                    case TableId.EncMap:
                        throw new MetadataFormatException(ErrorMessages.EncMapTableNotSupported());
                    case TableId.Assembly:
                        offset += rows * (16 + blobSize + 2 * stringSize);
                        break;
                    case TableId.AssemblyProcessor:
                        offset += rows * 4;
                        break;
                    case TableId.AssemblyOS:
                        offset += rows * 12;
                        break;
                    case TableId.AssemblyRef:
                        offset += rows * (12 + 2 * blobSize + 2 * stringSize);
                        break;
                    case TableId.AssemblyRefProcessor:
                        offset += rows * (4 + indexSizes[(int)TableId.AssemblyRef]);
                        break;
                    case TableId.AssemblyRefOS:
                        offset += rows * (12 + indexSizes[(int)TableId.AssemblyRef]);
                        break;
                    case TableId.File:
                        offset += rows * (4 + stringSize + blobSize);
                        break;
                    case TableId.ExportedType:
                        offset += rows * (8 + 2 * stringSize + implementationSize);
                        break;
                    case TableId.ManifestResource:
                        offset += rows * (8 + stringSize + implementationSize);
                        break;
                    case TableId.NestedClass:
                        offset += rows * (2 * indexSizes[(int)TableId.TypeDef]);
                        break;
                    case TableId.GenericParam:
                        // The GenericParam row layout depends on the schema version: 1.0 rows
                        // carry 2 more fixed bytes plus a TypeDefOrRef column, 1.1 rows only the
                        // extra TypeDefOrRef column, and later versions neither.
                        if (tableMajorVersion == 1 && tableMinorVersion == 0)
                            offset += rows * (6 + typeOrMethodDefSize + stringSize + typeDefOrRefSize);
                        else if (tableMajorVersion == 1 && tableMinorVersion == 1)
                            offset += rows * (4 + typeOrMethodDefSize + stringSize + typeDefOrRefSize);
                        else
                            offset += rows * (4 + typeOrMethodDefSize + stringSize);
                        break;
                    case TableId.MethodSpec:
                        offset += rows * (methodDefOrRefSize + blobSize);
                        break;
                    case TableId.GenericParamConstraint:
                        offset += rows * (indexSizes[(int)TableId.GenericParam] + typeDefOrRefSize);
                        break;
                    // Any other table id present in the mask with a nonzero count aborts parsing.
                    default:
                        throw new MetadataFormatException(ErrorMessages.UnknownTable());
                }
                // Post-check after adding the table's bytes, so the last table cannot run past the
                // stream end.
                if (offset > tablesEnd)
                    throw new BadImageFormatException("A metadata table row count exceeds the tables stream.");
            }
        }
    }

    /// <summary>
    /// Walks a Win32 resource directory tree of type, name and language levels rooted at
    /// manifestOffset. Every offset stored in the tree is relative to that root; only the final
    /// data RVA goes through the section table.
    /// </summary>
    internal List<Win32ResourceEntry> ReadManifestEntries()
    {
        var entries = new List<Win32ResourceEntry>();
        int baseOffset = manifestOffset;
        if (baseOffset < 0)
            return entries;

        ByteStreamView view = cursor;
        view.Seek(baseOffset);
        // ReadResourceCount leaves the view at the first 8-byte entry, an id followed by a child
        // offset.
        int typeCount = ReadResourceCount(view);
        for (int typeIndex = 0; typeIndex < typeCount; typeIndex++)
        {
            string typeName = null;
            int typeId = view.ReadInt32();
            // A set high bit marks a named entry. The low 31 bits locate a 16-bit character count
            // followed by that many UTF-16 characters. typeId is passed on unchanged, so named
            // types keep a negative id.
            if (typeId < 0)
            {
                var typeNameView = new ByteStreamView(view);
                typeNameView.Seek(baseOffset + (typeId & int.MaxValue));
                int typeNameLength = typeNameView.ReadUInt16();
                typeName = typeNameView.ReadUtf16(typeNameLength);
            }

            int child = view.ReadInt32();
            // A child without the high bit is a data entry directly under the type, so name and
            // language stay empty.
            if (child >= 0)
            {
                entries.Add(ReadManifestEntry(view, baseOffset + child, typeName, typeId, null, 0, 0));
            }
            else
            {
                // A child with the high bit set points to a subdirectory; a separate reader walks
                // it so the type-level reader keeps its position for the next type.
                var nameDirectory = new ByteStreamView(view);
                nameDirectory.Seek(baseOffset + (child & int.MaxValue));
                int nameCount = ReadResourceCount(nameDirectory);
                for (int nameIndex = 0; nameIndex < nameCount; nameIndex++)
                {
                    string name = null;
                    int nameId = nameDirectory.ReadInt32();
                    if (nameId < 0)
                    {
                        var nameView = new ByteStreamView(view);
                        nameView.Seek(baseOffset + (nameId & int.MaxValue));
                        int nameLength = nameView.ReadUInt16();
                        name = nameView.ReadUtf16(nameLength);
                    }

                    child = nameDirectory.ReadInt32();
                    if (child >= 0)
                    {
                        entries.Add(ReadManifestEntry(view, baseOffset + child, typeName, typeId, name, nameId, 0));
                    }
                    else
                    {
                        var languageDirectory = new ByteStreamView(view);
                        languageDirectory.Seek(baseOffset + (child & int.MaxValue));
                        int languageCount = ReadResourceCount(languageDirectory);
                        // At the language level every child is treated as a data entry, and each
                        // language id is recorded with its entry.
                        for (int languageIndex = 0; languageIndex < languageCount; languageIndex++)
                        {
                            int language = languageDirectory.ReadInt32();
                            child = languageDirectory.ReadInt32();
                            entries.Add(ReadManifestEntry(view, baseOffset + child, typeName, typeId, name, nameId, language));
                        }
                    }
                }
            }
        }
        return entries;
    }

    /// <summary>
    /// Skips the directory's first 12 bytes and sums the named and id entry counts: 2 named plus 3
    /// id entries give 5.
    /// </summary>
    static int ReadResourceCount(ByteStreamView view)
    {
        view.ReadInt32();
        view.ReadInt32();
        view.ReadInt32();
        ushort namedCount = view.ReadUInt16();
        int idCount = view.ReadUInt16();
        return namedCount + idCount;
    }

    /// <summary>
    /// Builds one entry from the ids collected on the way down. It then reads the data entry's RVA,
    /// size and code page and copies size bytes from the RVA's file offset, using its own reader so
    /// the caller's position is kept.
    /// </summary>
    Win32ResourceEntry ReadManifestEntry(ByteStreamView view, int entryOffset, string typeName, int typeId, string name, int nameId, int language)
    {
        Win32ResourceEntry entry = default(Win32ResourceEntry);
        entry.SetTypeName(typeName);
        entry.SetTypeId(typeId);
        entry.SetName(name);
        entry.SetNameId(nameId);
        entry.SetLanguage(language);

        view = new ByteStreamView(view);
        view.Seek(entryOffset);
        int dataRva = view.ReadInt32();
        int size = view.ReadInt32();
        entry.SetCodePage(view.ReadInt32());
        // The data RVA is mapped through the section table rather than added to the directory
        // root.
        view.Seek(RvaToOffset(dataRva));
        entry.SetData(view.ReadBytes(size));
        return entry;
    }

    /// <summary>
    /// Reads Assembly rows: an int32, four uint16 values and another int32 make the 16 fixed bytes
    /// of the row size, then a blob index and two string indices.
    /// </summary>
    void LoadAssemblies()
    {
        int count = tableRowCounts[(int)TableId.Assembly];
        Box[] rows = assemblies = new Box[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.Assembly]);
        for (int i = 0; i < count; i++)
        {
            Box row;
            row.Left = view.ReadInt32();
            row.Top = view.ReadUInt16();
            row.Right = view.ReadUInt16();
            row.Bottom = view.ReadUInt16();
            row.Padding = view.ReadUInt16();
            row.Margin = view.ReadInt32();
            row.Spacing = view.ReadIndex(blobIndexSize);
            row.Flags = view.ReadIndex(stringIndexSize);
            row.Stride = view.ReadIndex(stringIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// AssemblyRef rows: four uint16 values and an int32 make 12 bytes, followed by blob, string,
    /// string and blob indices, matching 12 + 2 × blob + 2 × string. Owner starts null.
    /// </summary>
    void LoadAssemblyRefs()
    {
        int count = tableRowCounts[(int)TableId.AssemblyRef];
        Grid[] rows = assemblyRefs = new Grid[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.AssemblyRef]);
        for (int i = 0; i < count; i++)
        {
            Grid row;
            row.Width = view.ReadUInt16();
            row.Height = view.ReadUInt16();
            row.Depth = view.ReadUInt16();
            row.Stride = view.ReadUInt16();
            row.Pitch = view.ReadInt32();
            row.Alignment = view.ReadIndex(blobIndexSize);
            row.Padding = view.ReadIndex(stringIndexSize);
            row.Spacing = view.ReadIndex(stringIndexSize);
            row.Layers = view.ReadIndex(blobIndexSize);
            row.Owner = null;
            rows[i] = row;
        }
    }

    /// <summary>
    /// ClassLayout rows: a uint16 and an int32, 6 bytes, then a TypeDef index.
    /// </summary>
    void LoadClassLayouts()
    {
        int count = tableRowCounts[(int)TableId.ClassLayout];
        Color3[] rows = classLayouts = new Color3[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.ClassLayout]);
        for (int i = 0; i < count; i++)
        {
            Color3 row;
            row.Red = view.ReadUInt16();
            row.Green = view.ReadInt32();
            row.Blue = view.ReadIndex(tableIndexSizes[(int)TableId.TypeDef]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// Constant rows begin with a type byte and a padding byte that is read and dropped, giving the
    /// 2 fixed bytes of the row size.
    /// </summary>
    void LoadConstants()
    {
        int count = tableRowCounts[(int)TableId.Constant];
        DateParts[] rows = constants = new DateParts[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.Constant]);
        for (int i = 0; i < count; i++)
        {
            DateParts row;
            row.Day = view.ReadByte();
            view.ReadByte();
            row.Month = view.ReadIndex(hasConstantIndexSize);
            row.Year = view.ReadIndex(blobIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// CustomAttribute rows: parent coded index, constructor-type coded index and value blob index,
    /// with no fixed-size columns.
    /// </summary>
    void LoadCustomAttributes()
    {
        int count = tableRowCounts[(int)TableId.CustomAttribute];
        Triple[] rows = customAttributes = new Triple[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.CustomAttribute]);
        for (int i = 0; i < count; i++)
        {
            Triple row;
            row.X = view.ReadIndex(hasCustomAttributeIndexSize);
            row.Y = view.ReadIndex(customAttributeTypeIndexSize);
            row.Z = view.ReadIndex(blobIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// DeclSecurity rows: a 16-bit action cast to Counter2, then a HasDeclSecurity coded index and
    /// a blob index.
    /// </summary>
    void LoadDeclSecurities()
    {
        int count = tableRowCounts[(int)TableId.DeclSecurity];
        ModuleEntry[] rows = declSecurities = new ModuleEntry[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.DeclSecurity]);
        for (int i = 0; i < count; i++)
        {
            ModuleEntry row;
            row.Counter = (Counter2)view.ReadUInt16();
            row.First = view.ReadIndex(hasDeclSecurityIndexSize);
            row.Second = view.ReadIndex(blobIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// EventMap rows pair a TypeDef index with an Event index, each sized by that table's row
    /// count.
    /// </summary>
    void LoadEventMaps()
    {
        int count = tableRowCounts[(int)TableId.EventMap];
        Range[] rows = eventMaps = new Range[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.EventMap]);
        for (int i = 0; i < count; i++)
        {
            Range row;
            row.Min = view.ReadIndex(tableIndexSizes[(int)TableId.TypeDef]);
            row.Max = view.ReadIndex(tableIndexSizes[(int)TableId.Event]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// EventPtr rows hold a single Event index.
    /// </summary>
    void LoadEventPtrs()
    {
        int count = tableRowCounts[(int)TableId.EventPtr];
        Ordinal2[] rows = eventPtrs = new Ordinal2[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.EventPtr]);
        for (int i = 0; i < count; i++)
        {
            Ordinal2 row;
            row.Value = view.ReadIndex(tableIndexSizes[(int)TableId.Event]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// Event rows: 16-bit flags, a name string index and a TypeDefOrRef coded index.
    /// </summary>
    void LoadEvents()
    {
        int count = tableRowCounts[(int)TableId.Event];
        Size3[] rows = events = new Size3[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.Event]);
        for (int i = 0; i < count; i++)
        {
            Size3 row;
            row.Width = view.ReadUInt16();
            row.Height = view.ReadIndex(stringIndexSize);
            row.Depth = view.ReadIndex(typeDefOrRefIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// ExportedType rows: two int32 values, 8 bytes, two string indices and an Implementation coded
    /// index.
    /// </summary>
    void LoadExportedTypes()
    {
        int count = tableRowCounts[(int)TableId.ExportedType];
        Margins[] rows = exportedTypes = new Margins[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.ExportedType]);
        for (int i = 0; i < count; i++)
        {
            Margins row;
            row.Left = view.ReadInt32();
            row.Top = view.ReadInt32();
            row.Right = view.ReadIndex(stringIndexSize);
            row.Bottom = view.ReadIndex(stringIndexSize);
            row.Margin = view.ReadIndex(implementationIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// Field rows: 16-bit flags, a name string index and a signature blob index; Format starts
    /// null.
    /// </summary>
    void LoadFields()
    {
        int count = tableRowCounts[(int)TableId.Field];
        Texture[] rows = fields = new Texture[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.Field]);
        for (int i = 0; i < count; i++)
        {
            Texture row;
            row.Width = view.ReadUInt16();
            row.Height = view.ReadIndex(stringIndexSize);
            row.Depth = view.ReadIndex(blobIndexSize);
            row.Format = null;
            rows[i] = row;
        }
    }

    /// <summary>
    /// FieldLayout rows: a 4-byte value followed by a Field index.
    /// </summary>
    void LoadFieldLayouts()
    {
        int count = tableRowCounts[(int)TableId.FieldLayout];
        OffsetPair[] rows = fieldLayouts = new OffsetPair[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.FieldLayout]);
        for (int i = 0; i < count; i++)
        {
            OffsetPair row;
            row.Row = view.ReadInt32();
            row.Column = view.ReadIndex(tableIndexSizes[(int)TableId.Field]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// FieldMarshal rows: a HasFieldMarshal coded index and a blob index.
    /// </summary>
    void LoadFieldMarshals()
    {
        int count = tableRowCounts[(int)TableId.FieldMarshal];
        Interval2[] rows = fieldMarshals = new Interval2[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.FieldMarshal]);
        for (int i = 0; i < count; i++)
        {
            Interval2 row;
            row.Low = view.ReadIndex(hasFieldMarshalIndexSize);
            row.High = view.ReadIndex(blobIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// FieldPtr rows hold a single Field index.
    /// </summary>
    void LoadFieldPtrs()
    {
        int count = tableRowCounts[(int)TableId.FieldPtr];
        FieldPtrEntry[] rows = fieldPtrs = new FieldPtrEntry[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.FieldPtr]);
        for (int i = 0; i < count; i++)
        {
            FieldPtrEntry row;
            row.Value = view.ReadIndex(tableIndexSizes[(int)TableId.Field]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// FieldRva rows: a 4-byte RVA and a Field index. Owner starts as SectionKind.None, and the
    /// section is not classified here.
    /// </summary>
    void LoadFieldRvas()
    {
        int count = tableRowCounts[(int)TableId.FieldRva];
        Span2[] rows = fieldRvas = new Span2[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.FieldRva]);
        for (int i = 0; i < count; i++)
        {
            Span2 row;
            row.Start = view.ReadInt32();
            row.End = view.ReadIndex(tableIndexSizes[(int)TableId.Field]);
            row.Owner = SectionKind.None;
            rows[i] = row;
        }
    }

    /// <summary>
    /// File rows: a 4-byte value cast to BlobKind, a string index and a blob index.
    /// </summary>
    void LoadFiles()
    {
        int count = tableRowCounts[(int)TableId.File];
        Chunk[] rows = files = new Chunk[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.File]);
        for (int i = 0; i < count; i++)
        {
            Chunk row;
            row.Source = (BlobKind)view.ReadInt32();
            row.Start = view.ReadIndex(stringIndexSize);
            row.Length = view.ReadIndex(blobIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// GenericParam rows: two uint16 values, an owner coded index and a name string index. Schema
    /// 1.1 then consumes and discards a TypeDefOrRef-sized column, and 1.0 consumes a 16-bit value;
    /// neither is stored.
    /// </summary>
    void LoadGenericParams()
    {
        int count = tableRowCounts[(int)TableId.GenericParam];
        FileEntry2[] rows = genericParams = new FileEntry2[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.GenericParam]);
        bool isVersion10 = tableMajorVersion == 1 && tableMinorVersion == 0;
        bool isVersion11 = tableMajorVersion == 1 && tableMinorVersion == 1;
        for (int i = 0; i < count; i++)
        {
            FileEntry2 row;
            row.Id = view.ReadUInt16();
            row.Category = (Category)view.ReadUInt16();
            row.Flags = view.ReadIndex(typeOrMethodDefIndexSize);
            row.Size = view.ReadIndex(stringIndexSize);
            row.Mode = null;
            if (isVersion11)
                view.ReadIndex(typeDefOrRefIndexSize);
            if (isVersion10)
                view.ReadInt16();
            rows[i] = row;
        }
    }

    /// <summary>
    /// GenericParamConstraint rows pair a GenericParam index with a TypeDefOrRef coded index.
    /// </summary>
    void LoadGenericParamConstraints()
    {
        int count = tableRowCounts[(int)TableId.GenericParamConstraint];
        Limits[] rows = genericParamConstraints = new Limits[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.GenericParamConstraint]);
        for (int i = 0; i < count; i++)
        {
            Limits row;
            row.Min = view.ReadIndex(tableIndexSizes[(int)TableId.GenericParam]);
            row.Max = view.ReadIndex(typeDefOrRefIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// ImplMap rows: 16-bit flags, a MemberForwarded coded index, an import-name string index and a
    /// ModuleRef index.
    /// </summary>
    void LoadImplMaps()
    {
        int count = tableRowCounts[(int)TableId.ImplMap];
        Bounds4[] rows = implMaps = new Bounds4[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.ImplMap]);
        for (int i = 0; i < count; i++)
        {
            Bounds4 row;
            row.Row = view.ReadUInt16();
            row.Column = view.ReadIndex(memberForwardedIndexSize);
            row.Height = view.ReadIndex(stringIndexSize);
            row.Width = view.ReadIndex(tableIndexSizes[(int)TableId.ModuleRef]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// InterfaceImpl rows pair a TypeDef index with a TypeDefOrRef coded index.
    /// </summary>
    void LoadInterfaceImpls()
    {
        int count = tableRowCounts[(int)TableId.InterfaceImpl];
        InterfaceImplEntry[] rows = interfaceImpls = new InterfaceImplEntry[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.InterfaceImpl]);
        for (int i = 0; i < count; i++)
        {
            InterfaceImplEntry row;
            row.First = view.ReadIndex(tableIndexSizes[(int)TableId.TypeDef]);
            row.Second = view.ReadIndex(typeDefOrRefIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// ManifestResource rows: two int32 values, the second cast to NameSource, then a string index
    /// and an Implementation coded index.
    /// </summary>
    void LoadManifestResources()
    {
        int count = tableRowCounts[(int)TableId.ManifestResource];
        Slot[] rows = manifestResources = new Slot[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.ManifestResource]);
        for (int i = 0; i < count; i++)
        {
            Slot row;
            row.Index = view.ReadInt32();
            row.Kind = (NameSource)view.ReadInt32();
            row.Start = view.ReadIndex(stringIndexSize);
            row.End = view.ReadIndex(implementationIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// MemberRef rows: a MemberRefParent coded index, a name string index and a signature blob
    /// index; Owner and Items start null.
    /// </summary>
    void LoadMemberRefs()
    {
        int count = tableRowCounts[(int)TableId.MemberRef];
        Batch2[] rows = memberRefs = new Batch2[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.MemberRef]);
        for (int i = 0; i < count; i++)
        {
            Batch2 row;
            row.Index = view.ReadIndex(memberRefParentIndexSize);
            row.Count = view.ReadIndex(stringIndexSize);
            row.Capacity = view.ReadIndex(blobIndexSize);
            row.Owner = null;
            row.Items = null;
            rows[i] = row;
        }
    }

    /// <summary>
    /// Method rows: a 4-byte value and two uint16 values, the 8 fixed bytes, then string, blob and
    /// Param indices. Parent starts null.
    /// </summary>
    void LoadMethods()
    {
        int count = tableRowCounts[(int)TableId.Method];
        Node[] rows = methods = new Node[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.Method]);
        for (int i = 0; i < count; i++)
        {
            Node row;
            row.Id = view.ReadInt32();
            row.Type = (MethodImplFlags)view.ReadUInt16();
            row.Flags = view.ReadUInt16();
            row.Mode = view.ReadIndex(stringIndexSize);
            row.Level = view.ReadIndex(blobIndexSize);
            row.Depth = view.ReadIndex(tableIndexSizes[(int)TableId.Param]);
            row.Parent = null;
            rows[i] = row;
        }
    }

    /// <summary>
    /// MethodImpl rows: a TypeDef index and two MethodDefOrRef coded indices.
    /// </summary>
    void LoadMethodImpls()
    {
        int count = tableRowCounts[(int)TableId.MethodImpl];
        Extent3[] rows = methodImpls = new Extent3[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.MethodImpl]);
        for (int i = 0; i < count; i++)
        {
            Extent3 row;
            row.X = view.ReadIndex(tableIndexSizes[(int)TableId.TypeDef]);
            row.Y = view.ReadIndex(methodDefOrRefIndexSize);
            row.Z = view.ReadIndex(methodDefOrRefIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// MethodPtr rows hold a single Method index.
    /// </summary>
    void LoadMethodPtrs()
    {
        int count = tableRowCounts[(int)TableId.MethodPtr];
        Handle2[] rows = methodPtrs = new Handle2[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.MethodPtr]);
        for (int i = 0; i < count; i++)
        {
            Handle2 row;
            row.Index = view.ReadIndex(tableIndexSizes[(int)TableId.Method]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// MethodSemantics rows: a 16-bit kind cast to MethodSemanticsKind, a Method index and a
    /// HasSemantics coded index.
    /// </summary>
    void LoadMethodSemantics()
    {
        int count = tableRowCounts[(int)TableId.MethodSemantics];
        Link[] rows = methodSemantics = new Link[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.MethodSemantics]);
        for (int i = 0; i < count; i++)
        {
            Link row;
            row.Source = (MethodSemanticsKind)view.ReadUInt16();
            row.Start = view.ReadIndex(tableIndexSizes[(int)TableId.Method]);
            row.End = view.ReadIndex(hasSemanticsIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// MethodSpec rows: a MethodDefOrRef coded index and an instantiation blob index; Token starts
    /// null.
    /// </summary>
    void LoadMethodSpecs()
    {
        int count = tableRowCounts[(int)TableId.MethodSpec];
        TokenEntry[] rows = methodSpecs = new TokenEntry[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.MethodSpec]);
        for (int i = 0; i < count; i++)
        {
            TokenEntry row;
            row.Tag = view.ReadIndex(methodDefOrRefIndexSize);
            row.Index = view.ReadIndex(blobIndexSize);
            row.Token = null;
            rows[i] = row;
        }
    }

    /// <summary>
    /// Module rows: a uint16, a name string index and three GUID indices, matching 2 + string + 3 ×
    /// guid.
    /// </summary>
    void LoadModules()
    {
        int count = tableRowCounts[(int)TableId.Module];
        Timing[] rows = modules = new Timing[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.Module]);
        for (int i = 0; i < count; i++)
        {
            Timing row;
            row.Hour = view.ReadUInt16();
            row.Minute = view.ReadIndex(stringIndexSize);
            row.Second = view.ReadIndex(guidIndexSize);
            row.Millisecond = view.ReadIndex(guidIndexSize);
            row.Offset = view.ReadIndex(guidIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// ModuleRef rows hold only a name string index; Value starts null.
    /// </summary>
    void LoadModuleRefs()
    {
        int count = tableRowCounts[(int)TableId.ModuleRef];
        Indexed[] rows = moduleRefs = new Indexed[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.ModuleRef]);
        for (int i = 0; i < count; i++)
        {
            Indexed row;
            row.Index = view.ReadIndex(stringIndexSize);
            row.Value = null;
            rows[i] = row;
        }
    }

    /// <summary>
    /// NestedClass rows hold two TypeDef indices, hence the 2 × TypeDef width in the row size.
    /// </summary>
    void LoadNestedClasses()
    {
        int count = tableRowCounts[(int)TableId.NestedClass];
        Offset[] rows = nestedClasses = new Offset[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.NestedClass]);
        for (int i = 0; i < count; i++)
        {
            Offset row;
            row.X = view.ReadIndex(tableIndexSizes[(int)TableId.TypeDef]);
            row.Y = view.ReadIndex(tableIndexSizes[(int)TableId.TypeDef]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// Param rows: two uint16 values, the 4 fixed bytes, then a name string index.
    /// </summary>
    void LoadParams()
    {
        int count = tableRowCounts[(int)TableId.Param];
        Size3Int[] rows = parameters = new Size3Int[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.Param]);
        for (int i = 0; i < count; i++)
        {
            Size3Int row;
            row.Width = view.ReadUInt16();
            row.Height = view.ReadUInt16();
            row.Depth = view.ReadIndex(stringIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// ParamPtr rows hold a single Param index.
    /// </summary>
    void LoadParamPtrs()
    {
        int count = tableRowCounts[(int)TableId.ParamPtr];
        Counter[] rows = paramPtrs = new Counter[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.ParamPtr]);
        for (int i = 0; i < count; i++)
        {
            Counter row;
            row.Value = view.ReadIndex(tableIndexSizes[(int)TableId.Param]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// Property rows: 16-bit flags cast to ModifierFlags, a name string index and a signature blob
    /// index.
    /// </summary>
    void LoadProperties()
    {
        int count = tableRowCounts[(int)TableId.Property];
        Segment[] rows = properties = new Segment[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.Property]);
        for (int i = 0; i < count; i++)
        {
            Segment row;
            row.Owner = (ModifierFlags)view.ReadUInt16();
            row.Offset = view.ReadIndex(stringIndexSize);
            row.Count = view.ReadIndex(blobIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// PropertyMap rows pair a TypeDef index with a Property index.
    /// </summary>
    void LoadPropertyMaps()
    {
        int count = tableRowCounts[(int)TableId.PropertyMap];
        PointPair[] rows = propertyMaps = new PointPair[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.PropertyMap]);
        for (int i = 0; i < count; i++)
        {
            PointPair row;
            row.Start = view.ReadIndex(tableIndexSizes[(int)TableId.TypeDef]);
            row.Length = view.ReadIndex(tableIndexSizes[(int)TableId.Property]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// PropertyPtr rows hold a single Property index.
    /// </summary>
    void LoadPropertyPtrs()
    {
        int count = tableRowCounts[(int)TableId.PropertyPtr];
        Position[] rows = propertyPtrs = new Position[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.PropertyPtr]);
        for (int i = 0; i < count; i++)
        {
            Position row;
            row.Offset = view.ReadIndex(tableIndexSizes[(int)TableId.Property]);
            rows[i] = row;
        }
    }

    /// <summary>
    /// StandAloneSig rows hold a single blob index.
    /// </summary>
    void LoadStandAloneSigs()
    {
        int count = tableRowCounts[(int)TableId.StandAloneSig];
        Token[] rows = standAloneSigs = new Token[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.StandAloneSig]);
        for (int i = 0; i < count; i++)
        {
            Token row;
            row.Tag = view.ReadIndex(blobIndexSize);
            rows[i] = row;
        }
    }

    /// <summary>
    /// TypeDef rows are read in full first. The two names are resolved in a second pass, so the
    /// heap lookups, which seek from cursor, never run between row reads. A bad string index throws
    /// from ReadStringFromHeap after the cache field is already set.
    /// </summary>
    void LoadTypeDefs()
    {
        int count = tableRowCounts[(int)TableId.TypeDef];
        RenderState[] rows = typeDefs = new RenderState[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.TypeDef]);
        for (int i = 0; i < count; i++)
        {
            RenderState row;
            row.Width = view.ReadInt32();
            row.Height = view.ReadIndex(stringIndexSize);
            row.X = view.ReadIndex(stringIndexSize);
            row.Y = view.ReadIndex(typeDefOrRefIndexSize);
            row.Flags = view.ReadIndex(tableIndexSizes[(int)TableId.Field]);
            row.Count = view.ReadIndex(tableIndexSizes[(int)TableId.Method]);
            row.Mode = null;
            row.Path = null;
            row.Name = null;
            rows[i] = row;
        }
        for (int i = 0; i < count; i++)
        {
            rows[i].Path = ReadStringFromHeap(rows[i].Height);
            rows[i].Name = ReadStringFromHeap(rows[i].X);
        }
    }

    /// <summary>
    /// TypeRef rows: a ResolutionScope coded index and two string indices; Mode starts null.
    /// </summary>
    void LoadTypeRefs()
    {
        int count = tableRowCounts[(int)TableId.TypeRef];
        Viewport[] rows = typeRefs = new Viewport[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.TypeRef]);
        for (int i = 0; i < count; i++)
        {
            Viewport row;
            row.Width = view.ReadIndex(resolutionScopeIndexSize);
            row.Height = view.ReadIndex(stringIndexSize);
            row.Depth = view.ReadIndex(stringIndexSize);
            row.Mode = null;
            rows[i] = row;
        }
    }

    /// <summary>
    /// TypeSpec rows hold a single signature blob index; Kind starts null.
    /// </summary>
    void LoadTypeSpecs()
    {
        int count = tableRowCounts[(int)TableId.TypeSpec];
        Batch[] rows = typeSpecs = new Batch[count];
        if (count == 0)
            return;
        ByteStreamView view = cursor;
        view.Seek(tableOffsets[(int)TableId.TypeSpec]);
        for (int i = 0; i < count; i++)
        {
            Batch row;
            row.Count = view.ReadIndex(blobIndexSize);
            row.Kind = null;
            rows[i] = row;
        }
    }

    /// <summary>
    /// Returns how many section bytes remain from rva to the end of its section, or -1 when no
    /// section holds it. Top 0x2000, Width 0x1000 and rva 0x2150 give 0xEB0.
    /// </summary>
    internal int GetSectionRemaining(int rva)
    {
        foreach (WindowInfo section in sectionHeaders)
        {
            if (rva >= section.Top && rva < section.Top + section.Width)
                return section.Width - (rva - section.Top);
        }
        return -1;
    }

    /// <summary>
    /// True when rva falls in no section's [Top, Top + Width) range.
    /// </summary>
    internal bool IsOutsideSections(int rva)
    {
        foreach (WindowInfo section in sectionHeaders)
        {
            if (rva >= section.Top && rva < section.Top + section.Width)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Maps an RVA to a file offset with the first section whose [Top, Top + Width) range holds it.
    /// Top 0x2000, Height 0x400 and rva 0x2150 give 0x550; with no match it throws
    /// MetadataFormatException.
    /// </summary>
    int RvaToOffset(int rva)
    {
        foreach (WindowInfo section in sectionHeaders)
        {
            if (rva >= section.Top && rva < section.Top + section.Width)
                return rva - section.Top + section.Height;
        }
        throw new MetadataFormatException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.RvaOutsideSections(), rva));
    }

    /// <summary>
    /// Same mapping as RvaToOffset, also classifying the section by comparing its title with two
    /// fixed names; the first matching section wins.
    /// </summary>
    int RvaToOffsetWithKind(int rva, out SectionKind kind)
    {
        foreach (WindowInfo section in sectionHeaders)
        {
            if (rva >= section.Top && rva < section.Top + section.Width)
            {
                if (section.Title == StringTable2.Get(1680874864))
                    kind = SectionKind.Code;
                else if (section.Title == StringTable2.Get(1680988999))
                    kind = SectionKind.Data;
                else
                    kind = SectionKind.None;
                return rva - section.Top + section.Height;
            }
        }
        throw new MetadataFormatException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.RvaOutsideSections(), rva));
    }

    /// <summary>
    /// Returns a lazily enumerated sequence bound to view and the directory size in bytes; nothing
    /// is read until it is enumerated.
    /// </summary>
    static IEnumerable<DebugDirectoryEntry> ReadResources(ByteStreamView view, int size)
    {
        return new RecordItemEnumerator(-2) { View = view, Size = size };
    }

    /// <summary>
    /// Reads one debug directory entry, rejecting a nonzero first field with
    /// BadImageFormatException. pointerToRawData is used directly as a file offset, not mapped as
    /// an RVA. The finally block restores the position so the next entry is read from where this
    /// one ended.
    /// </summary>
    static DebugDirectoryEntry ReadResourceEntry(ByteStreamView view)
    {
        var entry = new DebugDirectoryEntry();
        if (view.ReadInt32() != 0)
            throw new BadImageFormatException(StringTable2.Get(1680992814));

        uint timeDateStamp = view.ReadUInt32();
        ushort entryMajorVersion = view.ReadUInt16();
        ushort entryMinorVersion = view.ReadUInt16();
        int type = view.ReadInt32();
        int sizeOfData = view.ReadInt32();
        int addressOfRawData = view.ReadInt32();
        int pointerToRawData = view.ReadInt32();
        entry.Header = new ResourceEntryHeader
        {
            Characteristics = 0,
            TimeDateStamp = timeDateStamp,
            MajorVersion = (short)entryMajorVersion,
            MinorVersion = (short)entryMinorVersion,
            Type = (ResourceEntryKind)type,
            SizeOfData = sizeOfData,
            AddressOfRawData = addressOfRawData,
            PointerToRawData = pointerToRawData
        };

        int position = view.GetPosition();
        try
        {
            view.Seek(pointerToRawData);
            entry.SetData(view.ReadBytes(sizeOfData));
        }
        finally
        {
            view.Seek(position);
        }
        return entry;
    }

    /// <summary>
    /// Reads the CLI header by peeking fixed slots and then skipping them: size, two uint16
    /// versions, the textSection directory, the rvaBase flags and fileAlignment token, then five
    /// more directories. Major versions below 2 are rejected after everything is read.
    /// </summary>
    static PeHeader ReadCorHeader(ByteStreamView view)
    {
        var header = new PeHeader { headerSize = view.PeekInt32(0) };
        view.SkipInt32s(1);
        header.majorVersion = view.PeekUInt16(0);
        header.minorVersion = view.PeekUInt16(1);
        view.SkipUInt16s(2);
        header.textSection = ReadDataDirectory(view);
        header.rvaBase = view.PeekInt32(0);
        header.fileAlignment = view.PeekInt32(1);
        view.SkipInt32s(2);
        header.dataSection = ReadDataDirectory(view);
        header.relocSection = ReadDataDirectory(view);
        header.resourceSection = ReadDataDirectory(view);
        header.importSection = ReadDataDirectory(view);
        header.debugSection = ReadDataDirectory(view);
        if (header.majorVersion < 2)
            throw new MetadataFormatException(ErrorMessages.UnsupportedCorHeaderVersion());
        return header;
    }

    /// <summary>
    /// A directory is two int32 values: X is used as the RVA and Y as the size.
    /// </summary>
    static Coordinate ReadDataDirectory(ByteStreamView view)
    {
        Coordinate directory = default(Coordinate);
        directory.X = view.PeekInt32(0);
        directory.Y = view.PeekInt32(1);
        view.SkipInt32s(2);
        return directory;
    }

    /// <summary>
    /// Checks the DOS signature word at offset 0, reads the 32-bit PE header offset stored at 0x3C
    /// and leaves the view there.
    /// </summary>
    internal static void CheckDosHeader(ByteStreamView view)
    {
        view.Seek(0);
        if (view.PeekUInt16(0) != 0x5A4D)
            throw new MetadataFormatException(ErrorMessages.InvalidDosSignature());
        view.Seek(0x3C);
        int peHeaderOffset = view.PeekInt32(0);
        view.Seek(peHeaderOffset);
    }

    /// <summary>
    /// Validates the root signature, reads the version string and the stream headers, and leaves
    /// the view just past the last stream header.
    /// </summary>
    static MetadataRoot2 ReadMetadataRoot(ByteStreamView view)
    {
        var root = new MetadataRoot2();
        root.Signature = view.ReadInt32();
        if (root.Signature != 0x424A5342)
            throw new MetadataFormatException(ErrorMessages.InvalidMetadataSignature());
        root.MajorVersion = view.ReadUInt16();
        root.MinorVersion = view.ReadUInt16();
        root.Reserved = view.ReadInt32();
        int versionLength = view.ReadInt32();
        root.Version = view.ReadFixedAscii(versionLength);
        // Pads the version string read to a multiple of 4 bytes: length 10 reads two extra bytes
        // (10 and 11 are not multiples of 4, 12 is), while length 12 reads none.
        while (versionLength++ % 4 != 0)
            view.ReadByte();
        root.Flags = view.ReadUInt16();
        int streamCount = view.ReadUInt16();
        MetadataStreamHeader[] streams = root.Streams = new MetadataStreamHeader[streamCount];
        for (int i = 0; i < streamCount; i++)
            streams[i] = ReadStreamHeader(view);
        return root;
    }

    /// <summary>
    /// Reads the PE signature, COFF header and optional header. Magic 0x10B (PE32) adds BaseOfData
    /// and uses 32-bit ImageBase and stack/heap sizes; any other value reads 64-bit fields.
    /// Signature and magic are validated only after these fields are read.
    /// </summary>
    internal static PeHeader2 ReadPeHeader(ByteStreamView view)
    {
        var header = new PeHeader2();
        header.Signature = view.ReadInt32();
        header.Machine = view.ReadUInt16();
        header.NumberOfSections = view.ReadUInt16();
        header.TimeDateStamp = view.ReadInt32();
        header.PointerToSymbolTable = view.ReadInt32();
        header.NumberOfSymbols = view.ReadInt32();
        header.SizeOfOptionalHeader = view.ReadUInt16();
        header.Characteristics = view.ReadUInt16();
        header.Magic = view.ReadUInt16();
        header.MajorLinkerVersion = view.ReadByte();
        header.MinorLinkerVersion = view.ReadByte();
        header.SizeOfCode = view.ReadInt32();
        header.SizeOfInitializedData = view.ReadInt32();
        header.SizeOfUninitializedData = view.ReadInt32();
        header.AddressOfEntryPoint = view.ReadInt32();
        header.BaseOfCode = view.ReadInt32();
        if (header.Magic == 0x10B)
        {
            header.BaseOfData = view.ReadInt32();
            header.ImageBase = view.ReadInt32();
        }
        else
        {
            header.BaseOfData = 0;
            header.ImageBase = view.ReadInt64();
        }
        header.SectionAlignment = view.ReadInt32();
        header.FileAlignment = view.ReadInt32();
        header.MajorOperatingSystemVersion = view.ReadUInt16();
        header.MinorOperatingSystemVersion = view.ReadUInt16();
        header.MajorImageVersion = view.ReadUInt16();
        header.MinorImageVersion = view.ReadUInt16();
        header.MajorSubsystemVersion = view.ReadUInt16();
        header.MinorSubsystemVersion = view.ReadUInt16();
        header.Win32VersionValue = view.ReadInt32();
        header.SizeOfImage = view.ReadInt32();
        header.SizeOfHeaders = view.ReadInt32();
        header.CheckSum = view.ReadInt32();
        header.Subsystem = view.ReadUInt16();
        header.DllCharacteristics = view.ReadUInt16();
        if (header.Magic == 0x10B)
        {
            header.SizeOfStackReserve = view.ReadInt32();
            header.SizeOfStackCommit = view.ReadInt32();
            header.SizeOfHeapReserve = view.ReadInt32();
            header.SizeOfHeapCommit = view.ReadInt32();
        }
        else
        {
            header.SizeOfStackReserve = view.ReadInt64();
            header.SizeOfStackCommit = view.ReadInt64();
            header.SizeOfHeapReserve = view.ReadInt64();
            header.SizeOfHeapCommit = view.ReadInt64();
        }
        header.LoaderFlags = view.ReadInt32();
        header.NumberOfRvaAndSizes = view.ReadInt32();
        if (header.Signature != 0x4550)
            throw new MetadataFormatException(ErrorMessages.InvalidPeSignature());
        if (header.Magic != 0x10B && header.Magic != 0x20B)
            throw new MetadataFormatException(ErrorMessages.InvalidOptionalHeaderMagic());
        // Exactly sixteen data directories are read in fixed order; NumberOfRvaAndSizes is stored
        // but does not limit the count.
        header.ExportTable = ReadDataDirectory(view);
        header.ImportTable = ReadDataDirectory(view);
        header.ResourceTable = ReadDataDirectory(view);
        header.ExceptionTable = ReadDataDirectory(view);
        header.CertificateTable = ReadDataDirectory(view);
        header.BaseRelocationTable = ReadDataDirectory(view);
        header.DebugDirectory = ReadDataDirectory(view);
        header.Architecture = ReadDataDirectory(view);
        header.GlobalPtr = ReadDataDirectory(view);
        header.TlsTable = ReadDataDirectory(view);
        header.LoadConfigTable = ReadDataDirectory(view);
        header.BoundImport = ReadDataDirectory(view);
        header.ImportAddressTable = ReadDataDirectory(view);
        header.DelayImportDescriptor = ReadDataDirectory(view);
        header.ClrRuntimeHeader = ReadDataDirectory(view);
        header.Reserved = ReadDataDirectory(view);
        return header;
    }

    /// <summary>
    /// A section header is 40 bytes: an 8-byte ASCII name, six int32 fields, two uint16 fields and
    /// one int32. Top, Width and Height are the fields the RVA mapping uses.
    /// </summary>
    internal static WindowInfo ReadSectionHeader(ByteStreamView view)
    {
        WindowInfo section = default(WindowInfo);
        section.Title = view.ReadFixedAscii(8);
        section.Left = view.PeekInt32(0);
        section.Top = view.PeekInt32(1);
        section.Width = view.PeekInt32(2);
        section.Height = view.PeekInt32(3);
        section.Right = view.PeekInt32(4);
        section.Bottom = view.PeekInt32(5);
        view.SkipInt32s(6);
        section.Major = view.PeekUInt16(0);
        section.Minor = view.PeekUInt16(1);
        view.SkipInt16s(2);
        section.Flags = view.PeekInt32(0);
        view.SkipInt32s(1);
        return section;
    }

    /// <summary>
    /// Reads offset, size and a null-terminated name, then pads to a 4-byte boundary counting the
    /// terminator. A 2-character name occupies 3 bytes, so one padding byte is skipped; a
    /// 3-character name needs none.
    /// </summary>
    static MetadataStreamHeader ReadStreamHeader(ByteStreamView view)
    {
        var stream = new MetadataStreamHeader { rangeStart = view.ReadInt32(), rangeEnd = view.ReadInt32(), rangeLabel = view.ReadNullTerminatedAscii() };
        int nameLength = stream.rangeLabel.Length + 1;
        view.Seek(view.GetPosition() + (4 - nameLength % 4) % 4);
        return stream;
    }

    /// <summary>
    /// Counts the set bits of the valid mask, treated as unsigned so bit 63 counts too, and reads
    /// that many int32 row counts. A mask of 0x7 reads three counts; Kind and Level hold the schema
    /// versions and Mode the heap-size flags.
    /// </summary>
    static TablesStreamHeader ReadTablesHeader(ByteStreamView view)
    {
        var header = new TablesStreamHeader();
        header.Id = view.ReadInt32();
        header.Kind = view.ReadByte();
        header.Level = view.ReadByte();
        header.Mode = view.ReadByte();
        header.Group = view.ReadByte();
        header.Offset = view.ReadInt64();
        header.Length = view.ReadInt64();

        int presentCount = 0;
        for (ulong mask = (ulong)header.Offset; mask != 0ul; mask /= 2ul)
        {
            if ((mask & 1ul) == 1ul)
                presentCount++;
        }

        int[] rowCounts = header.Indices = new int[presentCount];
        for (int i = 0; i < presentCount; i++)
            rowCounts[i] = view.ReadInt32();
        return header;
    }

    /// <summary>
    /// Creates the empty array on first use and returns the same instance afterwards.
    /// </summary>
    internal byte[] GetEmptyBlob()
    {
        if (emptyBlob == null)
            emptyBlob = Array.Empty<byte>();
        return emptyBlob;
    }
}
