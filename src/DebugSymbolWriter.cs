/*
 * Collects method debug records and per-document line and offset tables, then serializes them all
 * through the builder into one output stream. AddRecord registers an ActivationRecord under its
 * string-heap index, which callers use as a token. RemoveRecord opens a method by pushing a
 * MethodScope and choosing a DocumentWriter for the method's parent. PushRecord and SeekRecord
 * nest block scopes, and WriteIndex adds line entries. Flush closes the method, writes its scope
 * tree and directory entries, and advances the shared code offset. LoadFromStream completes the
 * documents, writes the remaining pending records, fills the header and exports, and saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

internal sealed partial class DebugSymbolWriter : IArchiveWriter, IDisposable
{
    private System.Guid imageGuid;
    private int majorVersion;
    private int minorVersion;
    private readonly SymbolFileBuilder builder;
    private readonly TokenResolver resolver;
    /// <summary>
    /// Keyed by the string-heap index of each record's key, the same int that AddRecord returns and
    /// that GetRecord and WriteIndex take as a token.
    /// </summary>
    private Dictionary<int, DebugSymbolWriter.PendingMethod> pendingMethods;
    private DebugSymbolWriter.DocumentWriter currentDocument;
    /// <summary>
    /// Set to -1 by Flush; RemoveRecord refuses to open a method unless it is -1, so each opened
    /// method must be flushed before the next one.
    /// </summary>
    private int currentToken;
    /// <summary>
    /// One DocumentWriter per resolver document id, created on first use by RemoveRecord and reused
    /// for later methods of the same document.
    /// </summary>
    private readonly Dictionary<int, DebugSymbolWriter.DocumentWriter> documents;
    private IVisitable currentMethod;
    /// <summary>
    /// The bottom entry is the MethodScope pushed by RemoveRecord, and block containers from
    /// PushRecord stack above it; Flush requires only the bottom entry to remain.
    /// </summary>
    private readonly Stack<PartContainer> scopes;
    /// <summary>
    /// Running total of flushed method sizes; each method is placed at the current value, then the
    /// value grows by its length.
    /// </summary>
    private int codeOffset;
    /// <summary>
    /// Token of the last WriteIndex call, so the name and offset record are registered once per run
    /// of calls with the same token.
    /// </summary>
    private int lastToken;
    /// <summary>
    /// One-shot guards: PopBytes and PushBytes each add their named stream at most once.
    /// </summary>
    private bool firstStreamWritten;
    private bool secondStreamWritten;

    public Guid GetImageGuid() => this.imageGuid;

    public void SetImageGuid(System.Guid value)
    {
        this.imageGuid = value;
    }

    public int GetMajorVersion() => this.majorVersion;

    public void SetMajorVersion(int value)
    {
        this.majorVersion = value;
    }

    public int GetMinorVersion() => this.minorVersion;

    public void SetMinorVersion(int value)
    {
        this.minorVersion = value;
    }

    public void LoadFromStream(Stream stream)
    {
        // Completes every document before the pending-record section and the header are built, so
        // all sections exist when the builder saves.
        this.FlushDocuments();
        this.WritePendingRecords();
        BlockHeader header = this.builder.GetHeader();
        // The minor version goes to RecordCount and the major version to Timestamp, matching how
        // RegisterKey stores them.
        header.RecordCount(this.GetMinorVersion());
        header.Id(this.GetImageGuid());
        header.Timestamp(this.GetMajorVersion());
        this.builder.AddStream(ResourceType.Dbi);
        this.builder.AddStream(ResourceType.Tpi);
        this.builder.AddStream(ResourceType.Ipi);
        this.builder.AddStream(ResourceType.Globals);
        ArchiveWriter2 archive = this.builder.GetArchive();
        // The first entry spans the code from offset 0 to codeOffset with read and execute flags;
        // after methods of 10 and 6 bytes it has Length 16. The second entry is an absolute one of
        // maximal length.
        archive.Exports = new ExportEntry[2]
        {
            new ExportEntry()
            {
                Overlay = 0,
                Group = 0,
                Frame = 1,
                ClassName = ushort.MaxValue,
                SectionName = ushort.MaxValue,
                Offset = 0U,
                Length = (uint) this.codeOffset,
                Flags = ExportFlags.Read | ExportFlags.Execute | ExportFlags.AddressIs32Bit | ExportFlags.IsSelector
            },
            new ExportEntry()
            {
                Overlay = 0,
                Group = 0,
                Frame = 0,
                ClassName = ushort.MaxValue,
                SectionName = ushort.MaxValue,
                Offset = 0U,
                Length = uint.MaxValue,
                Flags = ExportFlags.AddressIs32Bit | ExportFlags.IsAbsoluteAddress
            }
        };
        // The block holds a section header whose virtual and raw sizes both equal the total code
        // size.
        archive.SetBlock((CodePoint)(ushort) 5, DebugSymbolWriter.BuildSectionHeader(this.codeOffset));
        this.builder.Save(stream);
    }

    private void WritePendingRecords()
    {
        // The delegates are created on first use and kept in static fields, so later calls reuse
        // them.
        Func<DebugSymbolWriter.PendingMethod, bool> predicate = DebugSymbolWriter.DelegateCache.matchPredicate;
        if (predicate == null)
        {
            predicate = new Func<DebugSymbolWriter.PendingMethod, bool>(DebugSymbolWriter.DelegateCache.instance.IsPending);
            DebugSymbolWriter.DelegateCache.matchPredicate = predicate;
        }
        IEnumerable<DebugSymbolWriter.PendingMethod> source = this.pendingMethods.Values.Where<DebugSymbolWriter.PendingMethod>(predicate);
        Func<DebugSymbolWriter.PendingMethod, ActivationRecord> selector = DebugSymbolWriter.DelegateCache.selector;
        if (selector == null)
        {
            selector = new Func<DebugSymbolWriter.PendingMethod, ActivationRecord>(DebugSymbolWriter.DelegateCache.instance.SelectRecord);
            DebugSymbolWriter.DelegateCache.selector = selector;
        }
        // The query is materialized once; with no matching records the method returns before
        // adding an empty section.
        List<ActivationRecord> list = source.Select<DebugSymbolWriter.PendingMethod, ActivationRecord>(selector).ToList<ActivationRecord>();
        if (list.Count == 0)
            return;
        ArchiveWriter2 archive = this.builder.GetArchive();
        // Each selected record gets its name registered in this section and an offset-table record
        // with a zero payload and no data.
        TableBuilder table = archive.AddSection(StringTable4.GetString(-662163804));
        DebugSymbolWriter.DocumentWriter document = new DebugSymbolWriter.DocumentWriter(this, table);
        OffsetTableWriter offsets = document.GetOffsets();
        foreach (ActivationRecord record in list)
        {
            archive.RegisterName(table, record.Key);
            offsets.AddRecord(record.Key, (Payload) (byte) 0, Array.Empty<byte>());
        }
        document.Complete();
    }

    private void FlushDocuments()
    {
        foreach (DebugSymbolWriter.DocumentWriter document in this.documents.Values)
            document.Complete();
    }

    /// <summary>
    /// Interning the key yields a stable index, so a second record with the same key replaces the
    /// earlier PendingMethod under the same token.
    /// </summary>
    private int Register(ActivationRecord record)
    {
        this.builder.AddRecord(record);
        int key = this.builder.GetStringHeap().GetStringIndex(record.Key);
        this.pendingMethods[key] = new DebugSymbolWriter.PendingMethod(record);
        return key;
    }

    /// <summary>
    /// An unknown token throws ArgumentException; each successful lookup raises the record's use
    /// count by one.
    /// </summary>
    private ActivationRecord GetRecord(int token)
    {
        DebugSymbolWriter.PendingMethod pending;
        if (!this.pendingMethods.TryGetValue(token, out pending))
            throw new ArgumentException(string.Format(StringTable4.GetString(-662163611), (object) token),
                                        StringTable4.GetString(-662163687));
        pending.SetCount(pending.GetCount() + 1);
        return pending.GetRecord();
    }

    public int AddRecord(
      string name,
      Guid first,
      Guid second,
      Guid third,
      Guid fourth,
      byte[] firstData,
      byte[] secondData)
    {
        // A null name throws; the Guids reach the ActivationRecord constructor in the order third,
        // first, second, fourth.
        ActivationRecord record = new ActivationRecord(name != null ? name : throw new ArgumentNullException(StringTable4.GetString(-662163690)), third, first, second, fourth, firstData, secondData);
        return this.Register(record);
    }

    /// <summary>
    /// The stack is empty while no method is open, so AddChild, PushContainer and the entry writers
    /// throw until RemoveRecord has pushed a MethodScope.
    /// </summary>
    private PartContainer CurrentScope()
    {
        if (this.scopes.Count == 0)
            throw new InvalidOperationException(StringTable4.GetString(-662163677));
        return this.scopes.Peek();
    }

    private void AddChild(RecordWriterBase child) => this.CurrentScope().GetChildren().Add(child);

    /// <summary>
    /// The container joins the current scope's children, then becomes the current scope so later
    /// children nest inside it.
    /// </summary>
    private void PushContainer(PartContainer container)
    {
        this.CurrentScope().GetChildren().Add(container);
        this.scopes.Push(container);
    }

    /// <summary>
    /// Pairs with PushRecord; SeekRecord uses the popped container to set its size.
    /// </summary>
    private PartContainer PopContainer() => this.scopes.Pop();

    public void WriteBytes(byte[] data) => this.AddChild(new ResourceEntry4(StringTable4.GetString(-662163507), data));

    /// <summary>
    /// Returns false and adds nothing when the value cannot be wrapped as a TypedValue.
    /// </summary>
    public bool TryBindEntry(string name, object value, int index)
    {
        TypedValue typedValue;
        if (!TypedValue.TryWrap(value, out typedValue))
            return false;
        this.AddChild(new RecordSerializer(name, typedValue, index));
        return true;
    }

    public void AppendEntry(int first, string name, int second, int third)
    {
        this.AddChild(new SerializedEntry(first, name, second, third));
    }

    /// <summary>
    /// Opening a method needs no open method. If the token does not resolve to an IVisitable, or it
    /// has no parent, no document id or no qualified name, the method returns without opening
    /// anything: the scope stack stays empty, WriteIndex ignores calls, and Flush only resets
    /// state.
    /// </summary>
    public void RemoveRecord(int token)
    {
        if (this.currentToken != -1)
            throw new InvalidOperationException(StringTable4.GetString(-662163493));
        IVisitable method = this.resolver.Resolve(token) as IVisitable;
        Element5 parent = method != null ? ((ExpressionNode) method).Parent : null;
        if (parent == null)
            return;
        int? documentId = this.resolver.GetDocumentId(parent);
        if (!documentId.HasValue)
            return;
        int key = documentId.GetValueOrDefault();
        DebugSymbolWriter.DocumentWriter document;
        // A new document gets its own archive section, named by the parent's qualified name.
        if (!this.documents.TryGetValue(key, out document))
        {
            string name = DebugSymbolWriter.GetQualifiedName(parent);
            if (name == null)
                return;
            TableBuilder table = this.builder.GetArchive().AddSection(name);
            document = new DebugSymbolWriter.DocumentWriter(this, table);
            this.documents[key] = document;
        }
        // The MethodScope starts with offset 0 and size 0; FixUpScope sets its size during Flush.
        this.scopes.Push(new MethodScope(token, method.GetName(), 0, 0));
        this.currentDocument = document;
        this.currentMethod = method;
        this.currentToken = token;
    }

    /// <summary>
    /// Builds the name by walking up the parents and prepending each nested element's GetName with
    /// a separator, then the outermost non-nested element's Name. For C nested in B nested in
    /// top-level A, the steps give C, then B·C, then A·B·C, where · is the separator.
    /// </summary>
    private static string GetQualifiedName(Element5 element)
    {
        if (!element.IsNested())
            return element.Name;
        StringBuilder stringBuilder = new StringBuilder();
        Element5 current = element;
        do
        {
            if (stringBuilder.Length > 0)
                stringBuilder.Insert(0, StringTable4.GetString(-662455331));
            stringBuilder.Insert(0, current.GetName());
            current = ((ExpressionNode) current).Parent;
        }
        while (current != null && current.IsNested());
        if (current != null)
        {
            stringBuilder.Insert(0, StringTable4.GetString(-662455331));
            stringBuilder.Insert(0, current.Name);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Writes the open method, if any, then always resets the per-method state, so a failed
    /// RemoveRecord still leaves the writer ready for the next method.
    /// </summary>
    public void Flush()
    {
        if (this.currentDocument != null)
        {
            // A count other than 1 means a PushRecord was not matched by SeekRecord, or nothing is
            // open.
            if (this.scopes.Count != 1)
                throw new InvalidOperationException(StringTable4.GetString(-662163464));
            MethodScope scope = this.scopes.Pop() as MethodScope ??
                    throw new InvalidOperationException(StringTable4.GetString(-662163568));
            // The scope's length sets the document range at the current code offset and is later
            // added to that offset.
            MethodScope root = DebugSymbolWriter.FixUpScope(scope);
            int length = root.Size();
            this.currentDocument.SetRange(this.codeOffset, length);
            SymbolRecordList records = this.builder.GetDirectory();
            // The location pairs the section's uncompressed table length plus one, cast to ushort,
            // with the document length; both directory entries share it.
            BlockLocation location = new BlockLocation((ushort) (this.currentDocument.GetTable().GetUncompressedLength() + 1), this.currentDocument.GetLength());
            records.Add((RecordBase3) new NamedEntry(0, location, this.currentMethod.GetName()));
            // The second entry names the method by its token, formatted with a fixed format
            // string.
            records.Add((RecordBase3) new Entry(0, location, this.currentToken.ToString(StringTable4.GetString(-662167479))));
            Talrono.FX.IO.BitWriter bitWriter = new Talrono.FX.IO.BitWriter(this.currentDocument.GetStream(), Talrono.FX.LittleEndianBitConverter.Instance);
            // The scope tree is written little-endian into the document stream, relative to the
            // method's start at codeOffset.
            root.Write(0, this.codeOffset, bitWriter);
            ArchiveWriter2 archive = this.builder.GetArchive();
            BinaryHeader header = default(BinaryHeader);
            header.MajorVersion = (byte) 1;
            header.Offset = this.codeOffset;
            header.Length = length;
            header.Flags = (ushort) this.currentDocument.GetTable().GetUncompressedLength();
            archive.AddRelocation(header);
            // For example, with codeOffset 0 and a 12-byte method, the next method starts at 12.
            this.codeOffset += length;
        }
        this.currentMethod = null;
        this.currentToken = -1;
        this.currentDocument = null;
        this.lastToken = -1;
        this.scopes.Clear();
    }

    /// <summary>
    /// Serializes an unnamed SourceItem whose virtual and raw sizes both equal size, little-endian,
    /// into a fresh byte array.
    /// </summary>
    private static byte[] BuildSectionHeader(int size)
    {
        MemoryStream memoryStream = new MemoryStream();
        Talrono.FX.IO.BitWriter bitWriter = new Talrono.FX.IO.BitWriter(memoryStream,
                                                                                Talrono.FX.LittleEndianBitConverter.Instance);
        new SourceItem()
        {
            Name = string.Empty,
            VirtualSize = size,
            SizeOfRawData = size
        }.WriteTo(bitWriter);
        return memoryStream.ToArray();
    }

    /// <summary>
    /// If the scope has container children, its size becomes the end of the last container child; a
    /// last block at offset 8 with size 4 gives 12. Otherwise the size stays as set earlier.
    /// </summary>
    private static MethodScope FixUpScope(MethodScope scope)
    {
        if (!scope.HasChildren() || scope.GetChildren().Count == 0)
            return scope;
        // Only the last container in child order counts, not the one that ends latest.
        PartContainer last = scope.GetChildren().OfType<PartContainer>().LastOrDefault<PartContainer>();
        if (last != null)
        {
            scope.Size(last.Offset() + last.Size());
            DebugSymbolWriter.RemoveEmptyContainers(scope);
        }
        return scope;
    }

    /// <summary>
    /// Drops direct child containers that have no children; deeper levels are not visited.
    /// </summary>
    private static void RemoveEmptyContainers(PartContainer container)
    {
        if (!container.HasChildren())
            return;
        List<RecordWriterBase> emptyChildren = null;
        // Empty children are collected first and removed afterward, because the child list cannot
        // change while it is being enumerated.
        foreach (RecordWriterBase child in (IEnumerable<RecordWriterBase>) container.GetChildren())
        {
            PartContainer childContainer;
            if ((childContainer = child as PartContainer) != null && !childContainer.HasChildren())
            {
                List<RecordWriterBase> list = emptyChildren;
                if (emptyChildren == null)
                {
                    List<RecordWriterBase> newList = new List<RecordWriterBase>();
                    list = newList;
                    emptyChildren = newList;
                }
                list.Add(child);
            }
        }
        if (emptyChildren == null)
            return;
        foreach (RecordWriterBase child in emptyChildren)
            container.GetChildren().Remove(child);
    }

    /// <summary>
    /// Ignored while no document is open. The arrays must hold at least count elements each, and an
    /// unknown token throws in GetRecord.
    /// </summary>
    public void WriteIndex(int token, int count, int[] offsets, int[] startLines, int[] startColumns, int[] endLines, int[] endColumns)
    {
        if (this.currentDocument == null)
            return;
        ActivationRecord record = this.GetRecord(token);
        if (this.lastToken != token)
        {
            this.lastToken = token;
            this.builder.GetArchive().RegisterName(this.currentDocument.GetTable(), record.Key);
            this.currentDocument.GetOffsets().AddRecord(record.Key, (Payload) (byte) 0, Array.Empty<byte>());
        }
        LineTableWriter lines = this.currentDocument.GetLines();
        // The record key is added before its entries, so the line entries that follow belong to
        // that record.
        lines.Add(record.Key);
        for (int index = 0; index < count; ++index)
            lines.Add(offsets[index], new PackedFlags(startLines[index], endLines[index], true), startColumns[index], endColumns[index]);
    }

    /// <summary>
    /// Opens a block at the given start offset; the matching SeekRecord closes it.
    /// </summary>
    public void PushRecord(int offset)
    {
        BlockEntry2 entry = new BlockEntry2();
        entry.Offset(offset);
        this.PushContainer(entry);
    }

    public void SeekRecord(int offset)
    {
        PartContainer container = this.PopContainer();
        // The size is the distance from the block's start; a block pushed at 4 and closed at 10
        // gets size 6.
        container.Size(offset - container.Offset());
    }

    public void ResizeIndex(int value, int first, int second, int[] keys, int[] values)
    {
        byte[] data = DebugSymbolWriter.EncodeIndex(value, first, second, keys, values);
        this.AddChild(new ResourceEntry4(StringTable4.GetString(-662167488), data));
    }

    /// <summary>
    /// The layout is first, second and the pair count, then one triple per pair of key, value and
    /// values[i], all little-endian ints. For keys [1,2], values [7,8] and value 3 it writes first,
    /// second, 2, 1, 3, 7, 2, 3, 8.
    /// </summary>
    private static byte[] EncodeIndex(int value, int first, int second, int[] keys, int[] values)
    {
        MemoryStream memoryStream = new MemoryStream();
        Talrono.FX.IO.BitWriter bitWriter = new Talrono.FX.IO.BitWriter(memoryStream,
                                                                                Talrono.FX.LittleEndianBitConverter.Instance);
        bitWriter.Write(first);
        bitWriter.Write(second);
        // A null array counts as length 0, so two nulls write a count of zero, while unequal
        // lengths throw.
        int count = keys != null ? keys.Length : 0;
        if (count != (values != null ? values.Length : 0))
            throw new ArgumentException(StringTable4.GetString(-662167446));
        bitWriter.Write(count);
        for (int index = 0; index < count; ++index)
        {
            bitWriter.Write(keys[index]);
            bitWriter.Write(value);
            bitWriter.Write(values[index]);
        }
        return memoryStream.ToArray();
    }

    /// <summary>
    /// Adds a directory entry whose location pairs index 0 with the given length.
    /// </summary>
    public void SkipRecord(int length)
    {
        this.builder.GetDirectory().Add(new NamedRecord4(StringTable4.GetString(-662163821), (SymbolFlags) (uint) 0, new BlockLocation((ushort) 0,
                                                                       length)));
    }

    public void PopBytes(byte[] data)
    {
        // A second call throws, so this named stream is added only once.
        if (this.firstStreamWritten)
            throw new InvalidOperationException(StringTable4.GetString(-662167549));
        this.firstStreamWritten = true;
        this.builder.AddNamedStream(StringTable4.GetString(-662163936), data);
    }

    public void PushBytes(byte[] data)
    {
        // Same one-shot rule as PopBytes, for the other named stream.
        if (this.secondStreamWritten)
            throw new InvalidOperationException(StringTable4.GetString(-662167549));
        this.secondStreamWritten = true;
        this.builder.AddNamedStream(StringTable4.GetString(-662163913), data);
    }

    public void ReadHeader(out Guid id, out uint major, out int minor)
    {
        id = this.GetImageGuid();
        // The major version is stored as int, so values above int.MaxValue wrap through the casts
        // here and in RegisterKey.
        major = (uint) this.GetMajorVersion();
        minor = this.GetMinorVersion();
    }

    public void RegisterKey(Guid id, uint major, int minor)
    {
        this.SetImageGuid(id);
        this.SetMajorVersion((int) major);
        this.SetMinorVersion(minor);
    }

    public void OpenArchive(string name) => this.AddChild(new StringTableRecord(name));

    /// <summary>
    /// Holds nothing to release; the body is empty.
    /// </summary>
    public void Dispose()
    {
    }

    private sealed partial class PendingMethod
    {
        /// <summary>
        /// The record registered by Register, returned each time GetRecord finds this entry.
        /// </summary>
        private readonly ActivationRecord record;
        /// <summary>
        /// Use count, incremented by every successful GetRecord lookup.
        /// </summary>
        private int count;

        public PendingMethod(ActivationRecord record) => this.record = record;
    }

    private sealed partial class DocumentWriter
    {
        /// <summary>
        /// The writer that owns this document.
        /// </summary>
        private readonly DebugSymbolWriter owner;
        /// <summary>
        /// The archive section this document writes into.
        /// </summary>
        private readonly TableBuilder table;
        private OffsetTableWriter offsets;
        private LineTableWriter lines;

        public DocumentWriter(DebugSymbolWriter owner, TableBuilder table)
        {
            this.owner = owner;
            this.table = table;
        }
    }

    [Serializable]
    private sealed partial class DelegateCache
    {
        /// <summary>
        /// Shared instance whose IsPending and SelectRecord methods back the cached delegates.
        /// </summary>
        public static readonly DebugSymbolWriter.DelegateCache instance = new DebugSymbolWriter.DelegateCache();
        /// <summary>
        /// Filled the first time WritePendingRecords runs, then reused.
        /// </summary>
        public static Func<DebugSymbolWriter.PendingMethod, bool> matchPredicate;
        public static Func<DebugSymbolWriter.PendingMethod, ActivationRecord> selector;
    }
}
