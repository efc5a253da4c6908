/*
 * Turns a Stream into one of two readers built on the subclass's hooks. CreateSession builds an
 * ArchiveSession, which gets a reader from OpenReader and loads everything inside its constructor.
 * CreatePackage builds a ReferenceWalker, which gets a decoder from CreateDecoder, reads the
 * header at once, and keeps the stream until it is disposed. In both paths leaveOpen decides
 * whether the caller's stream is disposed. The settings and context given at construction are only
 * handed out to subclasses.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

internal abstract partial class PackageReaderBase : EntryEncoder
{
    private readonly abt settings;
    private readonly ProviderBase context;

    /// <summary>
    /// Called once per ArchiveSession; the session disposes the result as soon as loading finishes
    /// or fails.
    /// </summary>
    protected abstract hyn OpenReader(Stream stream);

    /// <summary>
    /// Called once per ReferenceWalker; the walker owns the result and disposes it in Dispose.
    /// </summary>
    protected abstract IArchiveWriter CreateDecoder();

    public PackageReaderBase(abt settings, ProviderBase context)
    {
        if (settings == null)
            throw new ArgumentNullException(StringTable4.airm(-662170577));
        if (context == null)
            throw new ArgumentNullException(StringTable4.airm(-662170588));

        this.settings = settings;
        this.context = context;
    }

    public Action<string>? MessageHandler { get; set; }

    protected abt GetSettings() => settings;

    protected ProviderBase GetContext() => context;

    /// <summary>
    /// Routes the interface call to CreateSession, so callers going through EntryEncoder get the
    /// same kind of object as direct callers.
    /// </summary>
    IBindingSource EntryEncoder.OpenBindingSource(Stream stream, bool leaveOpen) => CreateSession(stream, leaveOpen);

    /// <summary>
    /// Each call reads the whole stream before returning, so errors from OpenReader or loading
    /// surface here.
    /// </summary>
    public ValueBinderBase CreateSession(Stream stream, bool leaveOpen) => new ArchiveSession(stream, this, leaveOpen);

    EntryStream EntryEncoder.OpenEntryStream(Stream stream, bool leaveOpen) => CreatePackage(stream, leaveOpen);

    /// <summary>
    /// The header is read during construction, so the stream must already be at the start of the
    /// package data.
    /// </summary>
    public EnumerableBase CreatePackage(Stream stream, bool leaveOpen) => new ReferenceWalker(stream, this, leaveOpen);

    private sealed partial class ReferenceWalker : EnumerableBase, EntryStream, IDisposable
    {
        private Stream stream;
        private readonly PackageReaderBase owner;
        private readonly bool leaveOpen;
        /// <summary>
        /// Filled by ReadHeader in the constructor; the header's third output is discarded.
        /// </summary>
        private Guid fileId;
        private uint checksum;
        private Candidate? candidate;
        private List<ActivationRecord>? records;
        private string? currentName;
        private byte[]? buffer;
        private bool isFinished;
        private IArchiveWriter decoder;
        /// <summary>
        /// Built over the same decoder that Dispose releases, so it must not be used after
        /// disposal.
        /// </summary>
        private readonly RunBuffer runBuffer;
        private int position;
        private readonly List<ExtraBlock> extraBlocks = new List<ExtraBlock>();
        /// <summary>
        /// Ordinal comparison, so names match only when their characters are exactly the same.
        /// </summary>
        private readonly Dictionary<string, int> indexByName = new Dictionary<string, int>(StringComparer.Ordinal);

        public ReferenceWalker(Stream stream, PackageReaderBase owner, bool leaveOpen)
        {
            if (stream == null)
                throw new ArgumentNullException(StringTable4.airm(-662171018));
            this.stream = stream;

            if (owner == null)
                throw new ArgumentNullException(StringTable4.airm(-662171133));
            this.owner = owner;
            this.leaveOpen = leaveOpen;

            // The owner must be assigned first because the decoder comes from it, and the decoder
            // must exist before the RunBuffer that wraps it.
            decoder = this.owner.CreateDecoder();
            runBuffer = new RunBuffer(decoder, 64);
            decoder.ReadHeader(out fileId, out checksum, out _);
        }

        /// <summary>
        /// Entries are released first, then the decoder, then the stream. Because decoder and
        /// stream are set to null once released, a second Dispose call skips them.
        /// </summary>
        public void Dispose()
        {
            ReleaseEntries();

            if (decoder != null)
            {
                decoder.Dispose();
                decoder = null!;
            }

            // A stream passed with leaveOpen true stays open for the caller.
            if (stream != null && !leaveOpen)
            {
                stream.Dispose();
                stream = null!;
            }
        }
    }

    private sealed partial class ArchiveSession : ValueBinderBase, IBindingSource, IDisposable
    {
        private string? sessionName;
        private byte[]? data;
        private int? pendingSeek;
        private PackageReaderBase reader;
        /// <summary>
        /// Starts as null; the null-forgiving initializer only silences the nullable warning.
        /// </summary>
        private ahg cache = null!;
        private bool isLoaded;
        private bool leaveOpen;
        private readonly Dictionary<string, ActivationRecord> entriesByName = new Dictionary<string, ActivationRecord>(StringComparer.Ordinal);
        /// <summary>
        /// An index may map to null, so finding a key does not guarantee a record.
        /// </summary>
        private readonly Dictionary<int, ChunkRecord?> chunksByIndex = new Dictionary<int, ChunkRecord?>();
        private readonly HashSet<string> processedNames = new HashSet<string>(StringComparer.Ordinal);

        public ArchiveSession(Stream stream, PackageReaderBase owner, bool leaveOpen)
        {
            if (stream == null)
                throw new ArgumentNullException(StringTable4.airm(-662167645));
            if (owner == null)
                throw new ArgumentNullException(StringTable4.airm(-662167624));

            // Assigned before OpenReader, which is called through this field.
            reader = owner;

            // Declared outside the try so the finally block can dispose it; it stays null if
            // OpenReader throws.
            hyn? source = null;
            try
            {
                source = reader.OpenReader(stream);
                Load(source);
            }
            finally
            {
                // The reader is disposed before the stream. When leaveOpen is false, the stream is
                // closed even if loading throws.
                if (source != null)
                    source.Dispose();
                if (!leaveOpen)
                    stream.Dispose();
            }
        }

        /// <summary>
        /// Does nothing: the reader, and the stream too unless leaveOpen was true, were already
        /// released at the end of construction.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Behaves like an immutable record apart from its header: equality and hashing cover all
        /// four fields, Clone makes a shallow copy, and Deconstruct splits it into the four values.
        /// </summary>
        internal sealed class ChunkRecord : IEquatable<ChunkRecord>
        {
            /// <summary>
            /// Compared with the sequence's default equality, which for ordinary collections means
            /// reference identity, so two records holding different lists with equal contents are
            /// not equal.
            /// </summary>
            private readonly IEnumerable<(int, StyleRun)> items;
            /// <summary>
            /// The only field that can change after construction, through SetHeader; changing it
            /// changes Equals and GetHashCode, so don't call it while the record is a key in a
            /// hashed collection.
            /// </summary>
            private htn header;
            private readonly IRecordSource? extra;
            private readonly IEnumerable<Action<htn>>? callbacks;

            public ChunkRecord(IEnumerable<(int, StyleRun)> items, htn header, IRecordSource? extra, IEnumerable<Action<htn>>? callbacks)
            {
                this.items = items;
                this.header = header;
                this.extra = extra;
                this.callbacks = callbacks;
            }

            /// <summary>
            /// Shallow copy: the clone shares the same items, extra and callbacks instances.
            /// </summary>
            private ChunkRecord(ChunkRecord original)
            {
                items = original.items;
                header = original.header;
                extra = original.extra;
                callbacks = original.callbacks;
            }

            private Type GetRecordType() => typeof(ChunkRecord);

            public IEnumerable<(int, StyleRun)> Items
            {
                get => items;
                init => items = value;
            }

            public htn GetHeader() => header;

            public void SetHeader(htn value)
            {
                header = value;
            }

            public IRecordSource? Extra
            {
                get => extra;
                init => extra = value;
            }

            public IEnumerable<Action<htn>>? Callbacks
            {
                get => callbacks;
                init => callbacks = value;
            }

            /// <summary>
            /// AppendFields always returns true, so a space always comes before the closing brace.
            /// </summary>
            public override string ToString()
            {
                var builder = new StringBuilder(StringTable4.airm(-662167787));
                builder.Append(StringTable4.airm(-662413970));
                if (AppendFields(builder))
                    builder.Append(' ');
                builder.Append('}');
                return builder.ToString();
            }

            private bool AppendFields(StringBuilder builder)
            {
                // Throws InsufficientExecutionStackException when the stack is nearly used up,
                // which guards against runaway recursion through nested ToString calls.
                RuntimeHelpers.EnsureSufficientExecutionStack();
                builder.Append(StringTable4.airm(-662167755));
                builder.Append(Items);
                builder.Append(StringTable4.airm(-662167587));
                builder.Append(GetHeader());
                builder.Append(StringTable4.airm(-662167559));
                builder.Append(Extra);
                builder.Append(StringTable4.airm(-662167674));
                builder.Append(Callbacks);
                return true;
            }

            public static bool operator !=(ChunkRecord? left, ChunkRecord? right) => !(left == right);

            public static bool operator ==(ChunkRecord? left, ChunkRecord? right)
            {
                // Handles both-null and same-instance cases; when left is null and right is not,
                // the next line returns false.
                if ((object?)left == right)
                    return true;
                return left is not null && left.Equals(right);
            }

            public override int GetHashCode()
            {
                // Starts from the type and folds in each field by adding its hash and multiplying
                // by -1521134295, so field order matters. Overflow wraps under C#'s default
                // unchecked arithmetic.
                int hash = EqualityComparer<Type>.Default.GetHashCode(GetRecordType()) * -1521134295;
                hash = (hash + EqualityComparer<IEnumerable<(int, StyleRun)>>.Default.GetHashCode(items)) * -1521134295;
                hash = (hash + EqualityComparer<htn>.Default.GetHashCode(header)) * -1521134295;
                // The default comparer hashes null as 0, so a null extra or callbacks still gives
                // a stable hash.
                hash = (hash + EqualityComparer<IRecordSource?>.Default.GetHashCode(extra!)) * -1521134295;
                return hash + EqualityComparer<IEnumerable<Action<htn>>?>.Default.GetHashCode(callbacks!);
            }

            public override bool Equals(object? obj) => Equals(obj as ChunkRecord);

            public bool Equals(ChunkRecord? other)
            {
                if ((object)this == other)
                    return true;
                if (other is null)
                    return false;

                // Checks the type first, then each field in declaration order, stopping at the
                // first mismatch.
                return GetRecordType() == other.GetRecordType() &&
                    EqualityComparer<IEnumerable<(int, StyleRun)>>.Default.Equals(items, other.items) &&
                    EqualityComparer<htn>.Default.Equals(header, other.header) &&
                    EqualityComparer<IRecordSource?>.Default.Equals(extra, other.extra) &&
                    EqualityComparer<IEnumerable<Action<htn>>?>.Default.Equals(callbacks, other.callbacks);
            }

            public ChunkRecord Clone() => new ChunkRecord(this);

            /// <summary>
            /// Enables positional syntax such as var (items, header, extra, callbacks) = record.
            /// </summary>
            public void Deconstruct(out IEnumerable<(int, StyleRun)> items, out htn header, out IRecordSource? extra, out IEnumerable<Action<htn>>? callbacks)
            {
                items = Items;
                header = GetHeader();
                extra = Extra;
                callbacks = Callbacks;
            }
        }
    }
}
