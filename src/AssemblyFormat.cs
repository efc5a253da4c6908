/*
 * Reads and writes a module's reference table, method bodies, layouts and scope strings through
 * format-specific readers and writers that subclasses supply. ModuleReader does all of its reading
 * in its constructor: references, then a name resolver, the module name, the signature and one
 * pending body per method record. ProcessMethod later applies each pending body to a method at
 * most once. DependencyWalker collects header values, members, an entry point, a signature and
 * methods added through AddBody, then writes them in one pass when Finish or Dispose first runs
 * and saves the result to its stream. Both nested types reach the owner's context, options and
 * warning callback, so these must be set up before reading or writing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using Talrono.FX;
using Talrono.FX.Linq;

internal abstract partial class AssemblyFormat : ResolverBase
{
    private Action<string> warningHandler;

    private readonly ProxyRoot context;

    private readonly SingletonBase options;

    /// <summary>
    /// Called once by each ModuleReader constructor; the returned reader is disposed as soon as the
    /// tables have been read, so nothing a subclass returns here outlives that constructor.
    /// </summary>
    protected abstract FormatReader CreateReader(Stream stream);

    /// <summary>
    /// Called once by each DependencyWalker constructor; the walker keeps the writer until Dispose,
    /// and every table, range, record and header value goes through it.
    /// </summary>
    protected abstract FormatWriter CreateWriter();

    /// <summary>
    /// Both arguments must be non-null, and context is checked before options. The parameter names
    /// passed to ArgumentNullException come from the string table.
    /// </summary>
    public AssemblyFormat(ProxyRoot context, SingletonBase options)
    {
        if (context == null)
            throw new ArgumentNullException(StringTable2.Get(1680993897));
        if (options == null)
            throw new ArgumentNullException(StringTable2.Get(1680992670));

        this.context = context;
        this.options = options;
    }

    private sealed partial class ModuleReader : ResolverItem, IResolverScope, IDisposable
    {
        /// <summary>
        /// Set only when at least one Text reference was read; it then becomes the first
        /// module-kind entry found in the records, or an empty string when none parses. Without
        /// Text references it stays null.
        /// </summary>
        private string name;

        /// <summary>
        /// Holds the reader's current signature or, when that is absent, the converted legacy
        /// signature; it stays null when the reader has neither.
        /// </summary>
        private byte[] signature;

        /// <summary>
        /// Stays null when the reader reports token 0, so 0 is never stored and EntryPoint then
        /// returns null.
        /// </summary>
        private int? entryToken;

        private AssemblyFormat owner;

        /// <summary>
        /// Built in ReadTables only after every reference has been read. ReadMemberRefs then adds
        /// shared names to its root and one group set per record token, and reads back the key for
        /// that token.
        /// </summary>
        private NameResolver resolver;

        /// <summary>
        /// Set on the first Text reference. It chooses between string entries and grouped entries
        /// in ReadMemberRefs, and decides whether a module name is looked up at all.
        /// </summary>
        private bool hasStrings;

        /// <summary>
        /// Becomes true once shared names from string entries have been added to the resolver root.
        /// Later records then skip their shared names, so the root receives them from the first
        /// record that has any.
        /// </summary>
        private bool warnedMissing;

        /// <summary>
        /// Keyed by ordinal comparison of the reference key; a later entry with the same key
        /// replaces the earlier one, so Members yields one entry per distinct key.
        /// </summary>
        private readonly Dictionary<string, ReferenceEntry> namedMembers = new Dictionary<string, ReferenceEntry>(StringComparer.Ordinal);

        /// <summary>
        /// Maps a method token to its body read from the file. After ProcessMethod applies a body,
        /// the entry stays in the map with a null value, which marks it as applied.
        /// </summary>
        private readonly Dictionary<int, MethodBodyInfo> pendingBodies = new Dictionary<int, MethodBodyInfo>();

        /// <summary>
        /// Tracks shared group entries already handled, so each distinct string is parsed and added
        /// to the resolver root at most once for the whole module.
        /// </summary>
        private readonly HashSet<string> seenNames = new HashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// All reading happens here, and no reader is kept afterwards, so every later member works
        /// only on the fields filled now. The finally block disposes the reader even when reading
        /// throws, and disposes the stream in both cases unless leaveOpen is true.
        /// </summary>
        public ModuleReader(Stream stream, AssemblyFormat owner, bool leaveOpen)
        {
            if (stream == null)
                throw new ArgumentNullException(StringTable2.Get(1680994845));
            if (owner == null)
                throw new ArgumentNullException(StringTable2.Get(1680994818));

            this.owner = owner;
            FormatReader reader = null;
            try
            {
                reader = this.owner.CreateReader(stream);
                ReadTables(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Dispose();
                if (!leaveOpen)
                    stream.Dispose();
            }
        }

        /// <summary>
        /// Enumerates the dictionary values, so the order follows the dictionary and duplicates by
        /// key have already been collapsed to the last entry read.
        /// </summary>
        public IEnumerable<ReferenceEntry> Members => namedMembers.Values;

        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        public byte[] Signature
        {
            get { return signature; }
            private set { signature = value; }
        }

        public SourceInfo EntryPoint
        {
            get
            {
                // Resolved on every access through the owner's context; a token that resolves to
                // something other than a SourceInfo also yields null.
                if (entryToken.HasValue)
                    return owner.GetContext().Resolve(entryToken.Value) as SourceInfo;
                return null;
            }
        }

        /// <summary>
        /// Order matters: references must be read before the resolver is built, and the module name
        /// only exists when text references were seen.
        /// </summary>
        private void ReadTables(FormatReader reader)
        {
            byte[] moduleSignature;
            // A zero token means there is no entry point, so entryToken keeps its null default.
            int token = reader.EntryToken;
            if (token != 0)
                entryToken = token;

            foreach (ReferenceEntry entry in reader.References)
            {
                // Only the flag is set here; every reference, whatever its kind, still goes into
                // namedMembers below.
                if (!hasStrings && entry.Kind == ReferenceInfo.Kind.Text)
                    hasStrings = true;
                // Later references with the same key replace earlier ones.
                namedMembers[entry.Key] = entry;
            }

            resolver = new NameResolver(owner.GetOptions(), owner.GetContext());

            // FindModuleName reads the records a first time; the loop at the end of this method
            // reads them again to build the bodies.
            if (hasStrings)
                Name = FindModuleName(reader) ?? string.Empty;

            moduleSignature = reader.Signature;
            // Falls back to the legacy signature field, converted, when the current one is absent.
            if (moduleSignature == null)
            {
                byte[] legacySignature = reader.LegacySignature;
                if (legacySignature != null)
                    moduleSignature = NameValueParsing.ConvertLegacy(legacySignature);
            }
            Signature = moduleSignature;

            // Method bodies are read now and kept until ProcessMethod applies them; a repeated
            // token keeps the last.
            foreach (MethodRecord record in reader.Records)
                pendingBodies[record.Token] = ReadMethodBody(record, reader);
        }

        /// <summary>
        /// Applies the pending body for this method's token in a fixed order: item styles, then
        /// layout or generic names, then callbacks, then source range, and finally the body itself,
        /// after which the entry is marked applied. A method without an id gets a warning; a method
        /// whose body is missing or already applied is left unchanged without a warning.
        /// </summary>
        public void ProcessMethod(MethodItem method)
        {
            // The context is held in an object so the branch conversion passed to Select below can
            // reach it.
            ContextHolder holder = new ContextHolder();
            holder.context = owner.GetContext();
            MethodBodyInfo info;
            ResolvedBody body;
            SourceLocation location;
            SetBase items;
            int index;
            ItemBase item;
            SourceInfo source;
            TextStyle style;

            int? id = holder.context.GetId((IDescriptor)method);
            if (!id.HasValue)
            {
                owner.Warning?.Invoke(string.Format(StringTable2.Get(1680994871), method));
                return;
            }

            // A processed body is set to null afterwards, so each body is applied to a method at
            // most once.
            if (pendingBodies.TryGetValue(id.Value, out info) && info != null)
            {
                // Details may be null, or may return no items; then styles are skipped, but the
                // rest of the body is still applied.
                items = ((MemberDefinition)method).Details?.GetItems();
                if (items != null)
                {
                    foreach ((int, TextStyle) range in info.Ranges)
                    {
                        // Each range pairs an item index with a style. An index that yields no
                        // ItemBase produces a warning, and the remaining ranges are still applied.
                        index = range.Item1;
                        style = range.Item2;
                        item = items.GetItem(index) as ItemBase;
                        if (item == null)
                            owner.Warning?.Invoke(string.Format(StringTable2.Get(1680994896), method, index));
                        else
                            item.Style = style;
                    }
                }

                body = info.Body;
                // A body without layout gets one covering the whole method code; one with a layout
                // restores the generic parameter names from it.
                if (((IUpdater)body).Layout == null)
                {
                    // The default layout is built only for a method the context contains;
                    // otherwise the body keeps a null layout.
                    if (holder.context.Contains((MemberDefinition)method))
                    {
                        ResolvedBody target = body;
                        MutableFlatItem layout = new MutableFlatItem();
                        layout.Start = 0;
                        // The layout spans the method's code from 0 to its code size, so a code
                        // size of 40 gives the range 0..40.
                        layout.End = holder.context.GetCodeSize(method);
                        ((IUpdater)target).Layout = layout;
                    }
                }
                else
                {
                    // This only renames generic parameters whose tokens appear in the layout's
                    // renames; the layout itself is not changed.
                    ApplyGenericNames(method, ((IUpdater)body).Layout);
                }

                // Callbacks run before the source range is set and before the body is attached to
                // the method.
                if (info.Callbacks != null)
                {
                    foreach (Action<ResolvedBody> callback in info.Callbacks)
                        callback.Invoke(info.Body);
                }

                location = info.Location;
                if (location != null)
                {
                    // The file id is resolved through the context. If it resolves to nothing
                    // usable, a warning is given and the body is still attached, just without a
                    // source range.
                    source = holder.context.Resolve(location.FileId) as SourceInfo;
                    if (source == null)
                        owner.Warning?.Invoke(string.Format(StringTable2.Get(1680993685), location.FileId));
                    else
                        body.Source = new SourceRange(source, location.Line, location.Branches.Select(holder.ToBranch).ToList());
                }

                method.Body = (IUpdater)body;
                // Setting null rather than removing the key keeps the token in the map while the
                // null check above skips it on any later call.
                pendingBodies[id.Value] = null;
            }
        }

        /// <summary>
        /// Resolves a member id, finds the node for the key, takes that node's source, and looks up
        /// the pending body under the source's id. On any failed step info is null; node keeps
        /// whatever FindNode returned, so it can be non-null even when the warning at the end is
        /// given.
        /// </summary>
        private void ResolveMethod(int id, string key, out MethodBodyInfo info, out ChainNode node)
        {
            info = null;
            node = null;
            MemberDefinition member = owner.GetContext().Resolve(id) as MemberDefinition;
            if (member == null)
            {
                owner.Warning?.Invoke(string.Format(StringTable2.Get(1680993701), id));
                return;
            }

            node = MemberLookup.FindNode(member, key, false);
            if (node != null)
            {
                SourceInfo source = MemberLookup.GetSource(node);
                if (source != null)
                {
                    int? sourceId = owner.GetContext().GetId((IDescriptor)source);
                    if (sourceId.HasValue)
                    {
                        // A source without a pending body still counts as found; no warning is
                        // given.
                        if (!pendingBodies.TryGetValue(sourceId.Value, out info))
                            info = null;
                        return;
                    }
                }
            }

            // Reached when no node, no source, or no source id was found; a member id that does
            // not resolve takes the earlier return and warning instead.
            owner.Warning?.Invoke(StringTable2.Get(1680993738));
        }

        /// <summary>
        /// Builds one MethodBodyInfo from a record in three stages: member references, the entries
        /// in the record's data, then the layout. A failure in either of the first two stages is
        /// reported as a warning and reading goes on with whatever was already set.
        /// </summary>
        private MethodBodyInfo ReadMethodBody(MethodRecord record, FormatReader reader)
        {
            MutableResolvedBody body;
            // The scope carries this reader, the record token and any callbacks. Bindings register
            // their callbacks on it, and BuildLayout runs on it.
            InitializerScope scope = new InitializerScope();
            scope.reader = this;
            scope.token = record.Token;
            body = new MutableResolvedBody();
            // Callbacks stays null unless a binding registers one. MethodBodyInfo then carries
            // null, and ProcessMethod skips the callback step.
            scope.callbacks = null;
            ReaderState state;
            DelegateBinding binding;
            FieldRecord[] fields;
            PropertyRecord[] properties;
            byte[] data;
            LayoutRecord layoutRecord;

            try
            {
                // If this throws, Scope stays null, and that is what later allows a Binding entry
                // to be accepted.
                body.Scope = ReadMemberRefs(reader, record);
            }
            catch (Exception ex)
            {
                owner.Warning?.Invoke(string.Format(StringTable2.Get(1680993555), ex));
            }

            fields = null;
            properties = null;
            data = record.Data;
            if (data != null)
            {
                try
                {
                    // Entries are handled in file order, so a later entry of the same kind
                    // overwrites an earlier one. An exception partway through keeps the values set
                    // before it.
                    foreach (RecordEntry entry in RecordReader.ReadEntries(data))
                    {
                        switch (entry.Kind)
                        {
                            case RecordKind.Fields:
                                fields = RecordReader.ReadFields(entry.Value);
                                break;
                            case RecordKind.Properties:
                                properties = RecordReader.ReadProperties(entry.Value);
                                break;
                            case RecordKind.Binding:
                                // A binding is accepted only when no member scope was read;
                                // otherwise it is ignored with a warning.
                                if (body.Scope == null)
                                {
                                    binding = new DelegateBinding();
                                    binding.scope = scope;
                                    binding.text = RecordReader.ReadText(entry.Value);
                                    binding.scope.AddCallback(binding.Apply);
                                }
                                else
                                {
                                    owner.Warning?.Invoke(StringTable2.Get(1680993595));
                                }
                                break;
                            case RecordKind.Owner:
                                body.Owner = RecordReader.ReadOwner(entry.Value);
                                break;
                            case RecordKind.Data:
                                body.Data = entry.Value;
                                break;
                            case RecordKind.Extra:
                                body.Extra = entry.Value;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    owner.Warning?.Invoke(string.Format(StringTable2.Get(1680993649), ex));
                }
            }

            // Field and property indexes are built only when a layout exists, since only layout
            // building consumes them.
            layoutRecord = record.Layout;
            if (layoutRecord != null)
            {
                // The struct is assigned field by field, so every field is cleared before it is
                // passed by reference to BuildLayout.
                state.fieldsByName = null;
                state.fieldsByToken = null;
                state.propertiesByKey = null;
                state.propertiesByToken = null;
                state.layouts = null;
                if (fields != null)
                {
                    state.fieldsByToken = new Dictionary<int, FieldRecord>();
                    state.fieldsByName = new Dictionary<string, Queue<FieldRecord>>();
                    // Fields are indexed by token or queued by name; TryDequeueField later hands
                    // out the queued ones in the order stored.
                    IndexFields(state.fieldsByToken, state.fieldsByName, fields);
                }
                if (properties != null)
                {
                    state.propertiesByToken = new Dictionary<int, PropertyRecord>();
                    state.propertiesByKey = new Dictionary<(string, int, int), PropertyRecord>();
                    IndexProperties(state.propertiesByToken, state.propertiesByKey, properties);
                }
                // BuildLayout may add slot ranges to state.layouts through the reference, and they
                // are read back right after the call.
                FlatItem layout = scope.BuildLayout(layoutRecord, ref state);
                body.Layout = layout;
                // A null layouts list makes the comparison false, so Layouts stays unset unless at
                // least one slot range was added.
                if (state.layouts?.Count > 0)
                    body.Layouts = state.layouts.ToArray();
            }

            // The ranges are turned into a list so the stored info holds a fixed sequence.
            // Location and callbacks are passed through unchanged.
            return new MethodBodyInfo(CopyRanges(record.Ranges).ToList(), body, record.Location, scope.callbacks);
        }

        /// <summary>
        /// NotNullIfNotNull tells callers a non-null input gives a non-null result. For example {6,
        /// 1, 2} becomes the new array {1, 2}, while {7, 1, 2} comes back as the same array.
        /// </summary>
        [return: NotNullIfNotNull("signature")]
        private static byte[] StripSignatureHeader(byte[] signature)
        {
            if (signature == null || signature.Length < 2)
                return signature;
            // A leading byte of 6 is treated as a header and dropped, so the result is one byte
            // shorter; signatures shorter than two bytes are returned unchanged.
            if (signature[0] == 6)
            {
                byte[] result = new byte[signature.Length - 1];
                Buffer.BlockCopy(signature, 1, result, 0, result.Length);
                return result;
            }
            return signature;
        }

        /// <summary>
        /// Visits every item of the layout through Traverse. Each rename sets the name of the first
        /// parameter with the same token, so a later rename for the same token overwrites an
        /// earlier one. Renames with no matching parameter are ignored, and nothing happens when
        /// there are no generic parameters.
        /// </summary>
        private static void ApplyGenericNames(MethodItem method, FlatItem layout)
        {
            IReadOnlyList<GenericParameter> parameters = ((MemberDefinition)method).Details?.GetGenericParameters();
            if (parameters != null && parameters.Any())
            {
                // The global qualifier selects the top-level DependencyWalker type, because the
                // nested class of the same name would otherwise shadow it here.
                foreach (FlatItem item in global::DependencyWalker.Traverse(layout))
                {
                    if (item.HasRenames)
                    {
                        foreach (RenameEntry rename in item.Renames)
                        {
                            foreach (GenericParameter parameter in parameters)
                            {
                                if (parameter.Token == rename.Token)
                                {
                                    parameter.Name = rename.NewName;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing needs releasing here: the constructor has already disposed the reader and,
        /// unless asked to leave it open, the stream.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Only bit 1 is meaningful; all other bits are ignored.
        /// </summary>
        private static RenameFlags ConvertFlags(int value)
        {
            // For example, a value of 3 gives Explicit and a value of 2 gives None.
            RenameFlags flags = RenameFlags.None;
            if ((value & 1) == 1)
                flags |= RenameFlags.Explicit;
            return flags;
        }

        /// <summary>
        /// NotNullWhen(false) lets callers treat the item as non-null after a false result.
        /// </summary>
        private static bool IsEmptySignature([NotNullWhen(false)] FlatItem item)
        {
            if (item == null)
                return true;
            // A null item or one with no children, blobs or renames counts as empty.
            return !item.HasChildren && !item.HasBlobs && !item.HasRenames;
        }

        /// <summary>
        /// Scans the records in order and returns the value of the first entry that parses as a
        /// Module kind. Entries that do not parse are skipped silently, and null is returned when
        /// no record has a module entry.
        /// </summary>
        private static string FindModuleName(FormatReader reader)
        {
            foreach (MethodRecord record in reader.Records)
            {
                IEnumerable<string> entries = RecordReader.ReadStrings(record, reader.FindRecord);
                if (entries != null)
                {
                    foreach (string entry in entries)
                    {
                        ResolvedName parsed;
                        if (TryParseEntry(entry, out parsed, true) && parsed.Kind == NameKind.Module)
                            return parsed.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses string entries when the module has Text references and grouped entries otherwise,
        /// feeds them to the resolver under the record token, and then returns the resolver's key
        /// for that token, or null when it has none.
        /// </summary>
        private DependencyKey ReadMemberRefs(FormatReader reader, MethodRecord record)
        {
            List<ResolvedName> names;
            ResolvedName parsed;
            string[][] groups;
            IEnumerable<string> entries;
            NameKind kind;
            string[] shared;

            if (hasStrings)
            {
                entries = RecordReader.ReadStrings(record, reader.FindRecord);
                if (entries != null)
                {
                    // The flag is copied before the loop, so every shared name in the first record
                    // that has any is added, even after the field becomes true partway through.
                    bool alreadyAdded = warnedMissing;
                    names = null;
                    foreach (string entry in entries)
                    {
                        if (TryParseEntry(entry, out parsed, true))
                        {
                            kind = parsed.Kind;
                            // Assembly names and kinds from Namespace to Resource are not added to
                            // the resolver.
                            if (kind != NameKind.Assembly && (kind < NameKind.Namespace || kind > NameKind.Resource))
                            {
                                // Shared names go to the resolver root; any other accepted name is
                                // collected into this record's single group.
                                if (parsed.Scope == NameScope.Shared)
                                {
                                    // Shared names are added to the root only for the first record
                                    // that has them; the flag persists across records.
                                    if (!alreadyAdded)
                                    {
                                        resolver.Add(parsed, resolver.GetRoot());
                                        warnedMissing = true;
                                    }
                                }
                                else
                                {
                                    (names ??= new List<ResolvedName>()).Add(parsed);
                                }
                            }
                        }
                        else
                        {
                            owner.Warning?.Invoke(StringTable2.Get(1680993463));
                        }
                    }

                    // Both branches call AddGroups with the record token; when no non-shared name
                    // was collected, the group list is empty.
                    if (names != null)
                        resolver.AddGroups(new ResolvedName[][] { names.ToArray() }, record.Token);
                    else
                        resolver.AddGroups(Array.Empty<ResolvedName[]>(), record.Token);
                }
            }
            else
            {
                // ReadGroups returns the per-record groups and, through the out parameter, the
                // shared entries.
                groups = RecordReader.ReadGroups(record, reader.FindRecord, out shared);
                if (shared != null && shared.Length != 0)
                {
                    foreach (string entry in shared)
                    {
                        ResolvedName sharedName;
                        // Shared entries are parsed and added once per distinct string across the
                        // whole module.
                        if (seenNames.Add(entry) && TryParseEntry(entry, out sharedName, false))
                            resolver.Add(sharedName, resolver.GetRoot());
                    }
                }
                // Each group is parsed separately through ToEntries. Unlike string mode, AddGroups
                // is not called at all when there are no groups.
                if (groups != null && groups.Length != 0)
                    resolver.AddGroups(groups.Select(ToEntries).ToList(), record.Token);
            }

            DependencyKey key;
            if (resolver.GetKeys().TryGetValue(record.Token, out key))
                return key;
            return null;
        }

        /// <summary>
        /// Fills both indexes in place, and a null array leaves them empty. The queue order set
        /// here is the order TryDequeueField hands fields out.
        /// </summary>
        private void IndexFields(Dictionary<int, FieldRecord> byToken, Dictionary<string, Queue<FieldRecord>> byName, FieldRecord[] fields)
        {
            if (fields == null)
                return;

            foreach (FieldRecord field in fields)
            {
                // Fields without a token are matched by name in file order through a queue; token
                // fields must be unique, and duplicates are dropped with a warning.
                if (field.Token == 0)
                {
                    Queue<FieldRecord> queue;
                    if (byName.TryGetValue(field.Name, out queue))
                    {
                        queue.Enqueue(field);
                    }
                    else
                    {
                        queue = new Queue<FieldRecord>();
                        queue.Enqueue(field);
                        byName.Add(field.Name, queue);
                    }
                }
                else if (byToken.ContainsKey(field.Token))
                {
                    owner.Warning?.Invoke(StringTable2.Get(1680993491));
                }
                else
                {
                    byToken.Add(field.Token, field);
                }
            }
        }

        /// <summary>
        /// Fills both indexes in place. For a negative token the key is the name with its start and
        /// end, such as ("x", 4, 10). For either index the first record with a key is kept, and
        /// later ones only raise a warning.
        /// </summary>
        private void IndexProperties(Dictionary<int, PropertyRecord> byToken, Dictionary<(string, int, int), PropertyRecord> byKey, PropertyRecord[] properties)
        {
            if (properties == null)
                return;

            foreach (PropertyRecord property in properties)
            {
                // Non-negative tokens index by token; negative ones by name and range, the form
                // written for blobs.
                if (property.Token >= 0)
                {
                    if (byToken.ContainsKey(property.Token))
                        owner.Warning?.Invoke(StringTable2.Get(1680993523));
                    else
                        byToken.Add(property.Token, property);
                }
                else
                {
                    (string, int, int) key = (property.Name, property.Start, property.End);
                    if (byKey.ContainsKey(key))
                        owner.Warning?.Invoke(StringTable2.Get(1680993285));
                    else
                        byKey.Add(key, property);
                }
            }
        }

        /// <summary>
        /// On failure the name is default and false is returned; the caller decides whether to warn
        /// or skip.
        /// </summary>
        private static bool TryParseEntry(string text, out ResolvedName name, bool qualified)
        {
            string container = null;
            NameScope scope = default;
            string original, value;
            NameKind kind;
            // Qualified parsing yields a scope but no container; the other form yields a container
            // and leaves scope at its default.
            if (qualified
                ? RecordReader.TryParseName(text, out original, out value, out kind, out scope)
                : RecordReader.TryParseQualifiedName(text, out original, out container, out value, out kind))
            {
                name = new ResolvedName(kind, value, original, container, scope);
                return true;
            }
            name = default;
            return false;
        }

        /// <summary>
        /// Reads start, count, parameters and locals from a layout record. Any exception, including
        /// one raised while enumerating the parameters, gives a warning and false, and by then
        /// slots may already hold some entries. The locals are only stored here, not enumerated.
        /// </summary>
        private bool TryReadTypeLayout(LayoutRecord record, ref List<SlotRange> slots, bool includeSelf, out (int, int, IEnumerable<LayoutParameter>, IEnumerable<LayoutLocal>) result)
        {
            result = default;
            int start, count;
            IEnumerable<LayoutParameter> parameters;
            int index;
            IEnumerable<LayoutLocal> locals;
            try
            {
                start = record.Start;
                // With includeSelf the count grows by one to cover the member itself, so a record
                // count of 2 yields 3.
                count = record.Count + (includeSelf ? 1 : 0);
                parameters = record.Parameters;
                if (includeSelf)
                {
                    foreach (LayoutParameter parameter in parameters)
                    {
                        // Only parameters whose names parse to an index get a slot; a later
                        // parameter with the same index overwrites the earlier slot.
                        if (MemberLookup.TryParseIndex(parameter.Name, out index))
                        {
                            if (slots == null)
                                slots = new List<SlotRange>();
                            // The slot list is padded with default entries so a parsed index past
                            // the current end can be assigned directly; an index of 3 on an empty
                            // list adds four slots.
                            while (slots.Count <= index)
                                slots.Add(default);
                            slots[index] = new SlotRange(start, count);
                        }
                    }
                }
                locals = record.Locals;
            }
            catch (Exception)
            {
                owner.Warning?.Invoke(StringTable2.Get(1680993363));
                return false;
            }
            result = (start, count, parameters, locals);
            return true;
        }

        /// <summary>
        /// Raises the index to at least minimum, so an index of -2 with a minimum of 0 becomes 0,
        /// and clamps the style's positions. For example, a start line of 10 with an end line of 5
        /// gives an end line of 10, and a start line of 700000000 becomes 536870911. The adjusted
        /// values are set on style.Clone() rather than on style.
        /// </summary>
        private static (int, TextStyle) ClampRange(int index, TextStyle style, int minimum)
        {
            index = Math.Max(index, minimum);
            // Hidden styles carry no usable position, so only the index is clamped.
            if (style.IsHidden)
                return (index, style);

            // Lines are clamped to 0..536870911 and columns to 0..65535; the end line is never
            // allowed before the start line.
            int startLine = Math.Max(0, Math.Min(style.StartLine, 536870911));
            int endLine = Math.Max(startLine, Math.Min(style.EndLine, 536870911));
            int startColumn = Math.Max(0, Math.Min(style.StartColumn, 65535));
            int endColumn = Math.Max(0, Math.Min(style.EndColumn, 65535));
            // A zero-width range on one line is widened to the whole line, so columns 0..0 become
            // 0..65535.
            if (startLine == endLine && startColumn == 0 && endColumn == 0)
                endColumn = 65535;

            TextStyle clamped = style.Clone();
            clamped.StartLine = startLine;
            clamped.StartColumn = startColumn;
            clamped.EndLine = endLine;
            clamped.EndColumn = endColumn;
            return (index, clamped);
        }

        /// <summary>
        /// Each call consumes one field, so repeated names are handed out in the order they were
        /// stored.
        /// </summary>
        internal static bool TryDequeueField(string name, [NotNullWhen(true)] out FieldRecord field, ref ReaderState state)
        {
            Queue<FieldRecord> queue;
            if (state.fieldsByName != null && state.fieldsByName.TryGetValue(name, out queue) && queue.Count > 0)
            {
                field = queue.Dequeue();
                return true;
            }
            field = null;
            return false;
        }

        /// <summary>
        /// Used in group mode to turn one group of strings into parsed names.
        /// </summary>
        private ResolvedName[] ToEntries(string[] entries)
        {
            return ParseEntries(entries).ToArray();
        }

        internal sealed partial class InitializerScope
        {
            /// <summary>
            /// Starts null in ReadMethodBody and is handed unchanged to MethodBodyInfo as its
            /// Callbacks.
            /// </summary>
            public List<Action<ResolvedBody>> callbacks;
            public ModuleReader reader;
            public int token;
        }

        /// <summary>
        /// Carries everything ProcessMethod needs for one method: item styles, the body, an
        /// optional source location and optional callbacks.
        /// </summary>
        internal sealed record MethodBodyInfo(
            IEnumerable<(int, TextStyle)> Ranges,
            ResolvedBody Body,
            SourceLocation Location,
            IEnumerable<Action<ResolvedBody>> Callbacks);

        internal sealed partial class DelegateBinding
        {
            /// <summary>
            /// Holds the text read from a Binding entry, together with the scope on which its Apply
            /// callback is registered.
            /// </summary>
            public string text;
            public InitializerScope scope;
        }

        internal sealed partial class ContextHolder
        {
            public ProxyRoot context;
        }

        /// <summary>
        /// Passed by reference into BuildLayout, so additions to layouts and the indexes it looks
        /// up are shared with ReadMethodBody.
        /// </summary>
        internal struct ReaderState
        {
            public List<SlotRange> layouts;
            public Dictionary<string, Queue<FieldRecord>> fieldsByName;
            public Dictionary<int, PropertyRecord> propertiesByToken;
            public Dictionary<int, FieldRecord> fieldsByToken;
            public Dictionary<(string, int, int), PropertyRecord> propertiesByKey;
        }
    }

    private sealed partial class DependencyWalker : DependencyBase, IDependencyScope, IDisposable
    {
        /// <summary>
        /// Written to once by Finish; Dispose releases it and sets it to null unless leaveOpen is
        /// true.
        /// </summary>
        private Stream stream;

        private readonly AssemblyFormat owner;

        private readonly bool leaveOpen;

        /// <summary>
        /// Both the id and the timestamp start with the values read from the new writer's header in
        /// the constructor.
        /// </summary>
        private Guid moduleId;

        private uint timestamp;

        private SourceInfo entry;

        private List<ReferenceEntry> members;

        private string assemblyName;

        private byte[] signatureBlob;

        /// <summary>
        /// Ensures WriteModule and Save run at most once, whether through Finish or Dispose.
        /// </summary>
        private bool finished;

        private FormatWriter tableWriter;

        /// <summary>
        /// Wraps tableWriter and collects item style positions. It is flushed for each opened
        /// method before EndMethod.
        /// </summary>
        private readonly SequencePointWriter blobWriter;

        /// <summary>
        /// Token of the first method recorded as the instance; 0 means none yet. It decides whether
        /// later records get SetInstance and whether attribute strings are still written.
        /// </summary>
        private int lastInstance;

        /// <summary>
        /// Methods are written in the order AddBody received them, and a method added twice is
        /// written twice.
        /// </summary>
        private readonly List<MethodItem> bodies = new List<MethodItem>();

        /// <summary>
        /// Maps a reference key, compared ordinally, to the index the writer returned, so each key
        /// is added to the writer only once.
        /// </summary>
        private readonly Dictionary<string, int> stringIndex = new Dictionary<string, int>(StringComparer.Ordinal);

        /// <summary>
        /// Null arguments throw before the writer is created. The header's third value is
        /// discarded, and the setters below always write 1 in its place.
        /// </summary>
        public DependencyWalker(Stream stream, AssemblyFormat owner, bool leaveOpen)
        {
            this.stream = stream ?? throw new ArgumentNullException(StringTable2.Get(1680993352));
            this.owner = owner ?? throw new ArgumentNullException(StringTable2.Get(1680993405));
            this.leaveOpen = leaveOpen;
            tableWriter = this.owner.CreateWriter();
            blobWriter = new SequencePointWriter(tableWriter, 64);
            tableWriter.GetHeader(out moduleId, out timestamp, out _);
        }

        public Guid ModuleId
        {
            get { return moduleId; }
            set
            {
                moduleId = value;
                // Each header change rewrites the whole header with the current id and timestamp.
                tableWriter.SetHeader(moduleId, timestamp, 1);
            }
        }

        public uint Timestamp
        {
            get { return timestamp; }
            set
            {
                timestamp = value;
                tableWriter.SetHeader(moduleId, timestamp, 1);
            }
        }

        public SourceInfo EntryPoint
        {
            get { return entry; }
            set { entry = value; }
        }

        /// <summary>
        /// Created on first access; only the entries present when WriteModule runs are written.
        /// </summary>
        public IList<ReferenceEntry> Members => members ?? (members = new List<ReferenceEntry>());

        public string AssemblyName
        {
            get { return assemblyName; }
            set { assemblyName = value; }
        }

        public byte[] SignatureBlob
        {
            get { return signatureBlob; }
            set { signatureBlob = value; }
        }

        /// <summary>
        /// Sets up the state shared by all methods, writes the members, then handles each method in
        /// turn: ranges and scope, item styles, source, one record, instance selection and method
        /// end. The entry point, the signature and the rewritten names come last.
        /// </summary>
        private void WriteModule()
        {
            WriteState state;
            state.writer = this;
            state.contextRef = owner.GetContext();
            state.layoutOptions = owner.GetOptions();
            ResolvedBody body;
            RecordBuilder record;
            ScopeState scope = default;
            WriteCursor cursor;
            TextStyle style;
            SourceRange source;

            string prefix = AssemblyName;
            // Names are turned on by any non-null assembly name, including an empty one.
            state.usesNames = prefix != null;
            // An empty assembly name still turns names on but adds no prefix entry.
            state.prefixName = string.IsNullOrEmpty(prefix) ? null : string.Concat(StringTable2.Get(1680913653), prefix);
            state.tokenList = new List<int>();
            state.fieldRows = new List<FieldRecord>();
            state.propertyRows = new List<PropertyRecord>();
            state.lastScope = null;
            state.lastOwnerName = null;
            state.lastScopeIndex = 0;
            // The comparer compares arrays element by element, so separately built arrays with
            // equal contents find the same scope index.
            state.scopeIndex = new Dictionary<string[], int>(ArrayEqualityComparer<string>.Default);
            // Filtered once per module; the same list feeds every method's scope entries and the
            // attribute strings.
            state.attributeList = EnumerateCustomAttributes().Where(IsScopeAttribute).ToList();

            // Members are added first, so when styles look up their documents through WriteMember,
            // existing keys reuse the indexes already written.
            WriteMembers();

            SetBase items;
            ChainNode ownerNode;
            FlatItem layout;
            int index;
            string text;
            List<string> names;

            foreach (MethodItem method in bodies)
            {
                cursor.currentBody = method;
                // The method's Body may be null or something other than a ResolvedBody; body is
                // then null, and the body-dependent steps below are skipped.
                scope.currentBodyRef = cursor.currentBody.Body;
                body = scope.currentBodyRef as ResolvedBody;

                // A method without an id gets a warning and nothing is written for it, not even a
                // method block.
                int? id = state.contextRef.GetId((IDescriptor)cursor.currentBody);
                if (!id.HasValue)
                {
                    owner.Warning?.Invoke(string.Format(StringTable2.Get(1680993378), cursor.currentBody));
                    continue;
                }

                scope.scopeToken = id.Value;
                scope.isOpen = false;
                // The top-level declaring name becomes the suffix of the scope entries when names
                // are used.
                scope.ownerName = state.usesNames ? FindDeclaringName((MemberDefinition)cursor.currentBody) : null;
                ownerNode = body != null ? body.Owner : null;
                // Methods whose body has an owner node are treated as having a signature. They
                // write no scope, and their record holds the owner's type name instead of token
                // counts and rows.
                scope.hasSignature = ownerNode != null;
                scope.selectedIndex = 0;

                // Without a stored layout, a full-method layout listing the generic parameter
                // names is built instead.
                layout = scope.currentBodyRef?.Layout ?? BuildTypeLayout((MemberDefinition)cursor.currentBody);
                // The root range runs from 0 to the layout's end; child ranges are clamped to it
                // inside WriteRange.
                WriteRange(layout, true, 0, layout.End, ref state, ref cursor, ref scope);

                items = ((MemberDefinition)cursor.currentBody).Details?.GetItems();
                if (items != null)
                {
                    // Index -1 means the item is not found in the list and is skipped.
                    foreach (ItemBase item in items.OfType<ItemBase>().Where(HasStyle))
                    {
                        // Only items that carry a style are visited here, and the position found
                        // is the one written with the style.
                        index = items.IndexOf((IItem)item);
                        if (index != -1)
                        {
                            style = item.Style;
                            // Styles without a Document are skipped. Each written style adds the
                            // document's reference index with the item index and its start and end
                            // positions.
                            if (style.Document != null)
                            {
                                EnsureOpen(ref state, ref scope);
                                blobWriter.Add(WriteMember(style.Document), index, style.StartLine, style.StartColumn, style.EndLine, style.EndColumn);
                            }
                        }
                    }
                }

                source = body != null ? body.Source : null;
                if (source != null)
                {
                    // The source file must have an id in the context; otherwise only a warning is
                    // given and no source is written.
                    int? fileId = state.contextRef.GetId((IDescriptor)source.File);
                    if (fileId.HasValue)
                    {
                        EnsureOpen(ref state, ref scope);
                        tableWriter.WriteSource(
                            scope.scopeToken,
                            fileId.Value,
                            source.Line,
                            source.Branches.Select(GetBranchStart).ToArray(),
                            source.Branches.Select(GetBranchLength).ToArray());
                    }
                    else
                    {
                        owner.Warning?.Invoke(string.Format(StringTable2.Get(1680994191), cursor.currentBody));
                    }
                }

                record = new RecordBuilder();
                if (scope.hasSignature)
                {
                    // GetTypeName strips a generic arity suffix. The rows gathered while writing
                    // renames are dropped, so a record with a signature carries no field or
                    // property rows.
                    text = GetTypeName(ownerNode);
                    record.Add(text);
                    state.fieldRows.Clear();
                    state.propertyRows.Clear();
                }
                else
                {
                    if (!state.usesNames)
                    {
                        // A zero index means this method wrote its own scope, so its token counts
                        // go into the record; otherwise only the index of the shared scope is
                        // stored.
                        if (scope.selectedIndex == 0)
                        {
                            record.Add((IReadOnlyCollection<int>)state.tokenList);
                            if (lastInstance != 0)
                                record.SetInstance(lastInstance);
                        }
                        else
                        {
                            record.Add(scope.selectedIndex);
                        }
                    }
                    if (!state.usesNames)
                    {
                        // Slot ranges are stored only when names are not used.
                        if ((body != null ? body.Layouts : null) != null)
                            record.Add((IReadOnlyCollection<SlotRange>)body.Layouts);
                    }
                    if (state.fieldRows.Count > 0)
                    {
                        record.Add((IReadOnlyCollection<FieldRecord>)state.fieldRows);
                        // Rows are cleared after being copied into the record so each method's
                        // record holds only its own fields and properties.
                        state.fieldRows.Clear();
                    }
                    if (state.propertyRows.Count > 0)
                    {
                        record.Add((IReadOnlyCollection<PropertyRecord>)state.propertyRows);
                        state.propertyRows.Clear();
                    }
                }

                // Token counts are per method and must be cleared even when they were not written,
                // or they would leak into the next record.
                state.tokenList.Clear();
                // WriteBlob skips null and empty arrays, so a body without data or extra bytes
                // adds nothing here.
                WriteBlob(record, body != null ? body.Data : null, RecordKind.Data);
                WriteBlob(record, body != null ? body.Extra : null, RecordKind.Extra);
                // An empty record is never written; a non-empty one opens the method block first
                // if needed.
                if (record.GetCount() > 0)
                {
                    EnsureOpen(ref state, ref scope);
                    tableWriter.WriteRecord(record.ToArray());
                }

                // The first open method without a signature, written while scope attributes exist,
                // becomes the instance that later records point back to.
                if (scope.isOpen && state.attributeList.Count > 0 && !scope.hasSignature && lastInstance == 0)
                    lastInstance = scope.scopeToken;

                // A method block is flushed and ended only if something opened it.
                if (scope.isOpen)
                {
                    blobWriter.Flush();
                    tableWriter.EndMethod();
                }
            }

            // An entry point without an id in the context is left out without a warning.
            if (EntryPoint != null)
            {
                int? entryId = state.contextRef.GetId((IDescriptor)EntryPoint);
                if (entryId.HasValue)
                    tableWriter.SetEntryPoint(entryId.Value);
            }

            if (SignatureBlob != null)
            {
                tableWriter.SetSignature(SignatureBlob);
                // IsNamedReference and GetReferenceName pick which members supply names for the
                // rewrite.
                names = Members.Where(IsNamedReference).Select(GetReferenceName).ToList();
                // The signature text is rewritten with the names of named members; a null result
                // leaves the names table unset.
                text = NameValueParsing.Rewrite(
                    Encoding.UTF8.GetString(SignatureBlob),
                    names,
                    Enumerable.Empty<KeyValuePair<string, string>>(),
                    owner.Warning);
                if (text != null)
                    tableWriter.SetNames(Encoding.UTF8.GetBytes(text));
            }
        }

        /// <summary>
        /// Writes one layout level: first its renames, then its blobs. Each accepted entry that
        /// carries fields or properties adds a row to the lists passed in, which WriteModule later
        /// moves into the method's record.
        /// </summary>
        private void WriteRenames(MemberDefinition member, FlatItem layout, ICollection<FieldRecord> fieldRows, ICollection<PropertyRecord> propertyRows, SingletonBase options, ProxyRoot context)
        {
            string name, blobName;
            AnnotatedEntry annotated, blobAnnotated;
            int ownerToken;

            if (layout.HasRenames)
            {
                foreach (RenameEntry rename in layout.Renames)
                {
                    name = rename.NewName;
                    if (string.IsNullOrEmpty(name))
                        continue;

                    // Names longer than 2046 characters are skipped with a warning rather than
                    // written.
                    if (name.Length > 2046)
                    {
                        owner.Warning?.Invoke(string.Concat(StringTable2.Get(1680994262), name, StringTable2.Get(1680916281)));
                        continue;
                    }

                    // A rename is written only when the owning member has a nonzero token.
                    ownerToken = context.GetToken(member);
                    if (ownerToken == 0)
                    {
                        owner.Warning?.Invoke(string.Concat(StringTable2.Get(1680994289), name, StringTable2.Get(1680916281)));
                        continue;
                    }

                    // Only the Explicit flag survives as a bit, through ToFlagBits.
                    tableWriter.WriteRename(rename.Token, name, ToFlagBits(rename.Flags), ownerToken);
                    annotated = rename as AnnotatedEntry;
                    if (annotated is not null)
                    {
                        if (!annotated.Fields.IsDefaultOrEmpty)
                            fieldRows.Add(new FieldRecord(name, annotated.Fields, rename.Token));
                        if (!annotated.Properties.IsDefaultOrEmpty)
                            propertyRows.Add(new PropertyRecord(name, rename.Token, 0, 0, annotated.Properties));
                    }
                }
            }

            int blobId;
            if (layout.HasBlobs)
            {
                foreach (BlobEntry blob in layout.Blobs)
                {
                    blobName = blob.NewName;
                    if (string.IsNullOrEmpty(blobName))
                        continue;

                    if (blobName.Length > 2046)
                    {
                        owner.Warning?.Invoke(string.Concat(StringTable2.Get(1680994262), blobName, StringTable2.Get(1680916281)));
                        continue;
                    }

                    // Stays 0 when the blob has no data, when encoding throws, or when the context
                    // has no id for the encoded bytes.
                    blobId = 0;
                    if (blob.Data != null)
                    {
                        try
                        {
                            // The encoded blob gets the header byte before lookup so its id
                            // matches the form stored by the context; on failure the blob is still
                            // written with id 0.
                            byte[] encoded = PrefixSignature(BlobEncoder.Encode(blob.Data, context, options));
                            // GetValueOrDefault turns a missing id into 0.
                            blobId = context.GetId(encoded).GetValueOrDefault();
                        }
                        catch
                        {
                            owner.Warning?.Invoke(string.Concat(StringTable2.Get(1680994096), blobName, StringTable2.Get(1680916281)));
                        }
                    }

                    tableWriter.WriteBlob(blobName, blob.Data, blobId);
                    blobAnnotated = blob as AnnotatedEntry;
                    // Blob property rows use token -1 with the layout's start and end, which is
                    // the form IndexProperties indexes by name and range when reading.
                    if (blobAnnotated is not null)
                    {
                        if (!blobAnnotated.Fields.IsDefaultOrEmpty)
                            fieldRows.Add(new FieldRecord(blobName, blobAnnotated.Fields, 0));
                        if (!blobAnnotated.Properties.IsDefaultOrEmpty)
                            propertyRows.Add(new PropertyRecord(blobName, -1, layout.Start, layout.End, blobAnnotated.Properties));
                    }
                }
            }
        }

        /// <summary>
        /// Prepends the header byte 6, the inverse of StripSignatureHeader; a 3-byte input yields 4
        /// bytes with 6 first.
        /// </summary>
        private static byte[] PrefixSignature(byte[] signature)
        {
            byte[] result = new byte[signature.Length + 1];
            result[0] = 6;
            Buffer.BlockCopy(signature, 0, result, 1, signature.Length);
            return result;
        }

        /// <summary>
        /// Children are not checked, so a layout with only children counts as empty. WriteRenames
        /// is then skipped for it, but its children are still written.
        /// </summary>
        private static bool IsEmptyLayout(FlatItem layout)
        {
            return layout == null || !layout.HasBlobs && !layout.HasRenames;
        }

        /// <summary>
        /// For a code size of 40 and two generic parameters, the result spans 0..40 with two
        /// renames carrying each parameter's token and name and no flags. These are the renames
        /// ApplyGenericNames reads back.
        /// </summary>
        private FlatItem BuildTypeLayout(MemberDefinition member)
        {
            MutableFlatItem layout = new MutableFlatItem();
            layout.Start = 0;
            layout.End = owner.GetContext().GetCodeSize(member);
            IReadOnlyList<GenericParameter> parameters = member.Details?.GetGenericParameters();
            if (parameters != null)
            {
                foreach (GenericParameter parameter in parameters)
                    layout.Renames.Add(new RenameInfo(parameter.Token, parameter.Name, RenameFlags.None));
            }
            return layout;
        }

        /// <summary>
        /// Adding only queues the method; nothing is written until Finish.
        /// </summary>
        public void AddBody(MethodItem method)
        {
            bodies.Add(method);
        }

        /// <summary>
        /// Guarded so the module is written and saved only once, whether through Finish or Dispose.
        /// </summary>
        public void Finish()
        {
            if (finished)
                return;
            finished = true;
            WriteModule();
            tableWriter.Save(stream);
        }

        /// <summary>
        /// Finish runs first so disposing always saves pending data before the writer and stream
        /// are released.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose does nothing more: Finish returns early, and both the writer and
            // the stream are already null.
            Finish();
            if (tableWriter != null)
            {
                tableWriter.Dispose();
                tableWriter = null;
            }
            if (stream != null && !leaveOpen)
            {
                stream.Dispose();
                stream = null;
            }
        }

        /// <summary>
        /// Writes only members present at this point; a null list, never accessed through Members,
        /// writes none.
        /// </summary>
        private void WriteMembers()
        {
            if (members != null)
            {
                foreach (ReferenceEntry member in members)
                    WriteMember(member);
            }
        }

        /// <summary>
        /// Members are added once per key; later calls with the same key return the first index.
        /// </summary>
        private int WriteMember(ReferenceEntry member)
        {
            // For example, if key "A" is first added at index 3, every later call with "A" returns
            // 3 without writing.
            int index;
            if (!stringIndex.TryGetValue(member.Key, out index))
            {
                index = tableWriter.AddReference(member.Key, member.Kind, member.Version, member.Culture, member.PublicKey, member.Flags, member.Hash);
                stringIndex.Add(member.Key, index);
            }
            return index;
        }

        private static void WriteBlob(RecordBuilder record, byte[] data, RecordKind kind)
        {
            if (data != null && data.Length != 0)
                record.Add<byte[]>(kind, data, WriteBytes);
        }

        private static string GetTypeName(ChainNode node)
        {
            string name = node.DisplayName;
            // Strips a generic arity suffix, so "List`1" becomes "List"; a backtick at position 0
            // or none leaves the name as is.
            int index = name.LastIndexOf('`');
            if (index <= 0)
                return name;
            return name.Substring(0, index);
        }

        /// <summary>
        /// Walks from the key up through its parents, so the root level is handled last. Each
        /// level's entries are added in order and their count goes into counts. The prefix sits
        /// just before the root's entries and the suffix just after. A key with two formatted items
        /// under a root with one, with prefix P and suffix S, gives entries k1, k2, P, r1, S and
        /// counts 2, 1.
        /// </summary>
        private string[] BuildScopeEntries(ICollection<int> counts, DependencyKey key, IEnumerable<ScopeItem> attributes, string prefix, string suffix, bool usesNames)
        {
            List<string> entries = null;
            DependencyKey current;
            bool isRoot;
            int count;
            string entry;
            DependencyNode node;
            // Collects every non-empty name of a named node reachable from the key; reference
            // entries may only use names in this set.
            HashSet<string> names = global::DependencyWalker.Traverse(key)
                .SelectMany(GetScopeItems)
                .OfType<DependencyNode>()
                .Where(IsNamedNode)
                .Select(GetNodeName)
                .Where(IsNotEmpty)
                .ToHashSet(StringComparer.Ordinal);

            for (current = key; current != null; current = current.Parent)
            {
                isRoot = current.Parent == null;
                if (isRoot && prefix != null)
                    (entries ??= new List<string>()).Add(prefix);

                count = 0;
                foreach (ScopeItem item in current.GetItems())
                {
                    node = item as DependencyNode;
                    if (node != null)
                    {
                        entry = FormatCustomAttribute(node, names, attributes, isRoot, usesNames);
                        if (entry != null)
                        {
                            // Entries over 2046 characters are skipped with a warning and are not
                            // counted.
                            if (entry.Length > 2046)
                            {
                                owner.Warning?.Invoke(StringTable2.Get(1680994117));
                            }
                            else
                            {
                                (entries ??= new List<string>()).Add(entry);
                                count++;
                            }
                        }
                    }
                }

                if (isRoot && suffix != null)
                    (entries ??= new List<string>()).Add(suffix);

                // Without names, a root level that produced no entries adds no count, so the
                // counts list can be shorter than the number of levels.
                if (usesNames || !isRoot || count > 0)
                    counts.Add(count);
            }

            return entries?.ToArray() ?? Array.Empty<string>();
        }

        /// <summary>
        /// Builds one scope entry from string-table pieces according to the node kind. For most
        /// kinds the form depends on whether names are used and whether the node is at the root
        /// level. Null means no entry: Ignored nodes give null silently, while unknown kinds and
        /// unmatched references give a warning.
        /// </summary>
        private string FormatCustomAttribute(DependencyNode node, HashSet<string> names, IEnumerable<ScopeItem> attributes, bool isRoot, bool usesNames)
        {
            NodeKind kind = node.Kind;
            switch (kind)
            {
                case NodeKind.Type:
                case NodeKind.NamedType:
                    string typeName = FormatTypeName(node.Type, usesNames);
                    if (usesNames)
                    {
                        if (node.Kind == NodeKind.NamedType)
                            return (isRoot ? StringTable2.Get(1680993949) : StringTable2.Get(1680994152)) + node.Name + StringTable2.Get(1680974538) + typeName;
                        return (isRoot ? StringTable2.Get(1680993975) : StringTable2.Get(1680993922)) + typeName;
                    }
                    if (node.Kind == NodeKind.NamedType)
                        return StringTable2.Get(1680884555) + node.Name + StringTable2.Get(1680993980) + typeName;
                    return StringTable2.Get(1680927224) + typeName;

                case NodeKind.NamedValue:
                    if (usesNames)
                        return (isRoot ? StringTable2.Get(1680993949) : StringTable2.Get(1680994152)) + node.Name + StringTable2.Get(1680974538) + node.Value;
                    return StringTable2.Get(1680884555) + node.Name + StringTable2.Get(1680993955) + node.Value;

                case NodeKind.Value:
                    if (usesNames)
                        return (isRoot ? StringTable2.Get(1680994000) : StringTable2.Get(1680993962)) + node.Value;
                    return StringTable2.Get(1680868227) + node.Value;

                case NodeKind.Argument:
                    // Argument nodes use the same form with or without names; only the root flag
                    // changes the leading piece.
                    return (isRoot ? StringTable2.Get(1680993995) : StringTable2.Get(1680993990)) + node.Name + StringTable2.Get(1680974538) + node.Value;

                case NodeKind.Name:
                    return StringTable2.Get(1680996564) + node.Name;

                case NodeKind.Reference:
                case NodeKind.NamedReference:
                    // A reference is written only when a scope attribute with the same identity
                    // has a name from this scope; otherwise a warning is given and no entry is
                    // written.
                    string referenceName = FindReferenceName(node.Identity, names, attributes);
                    if (referenceName == null)
                    {
                        owner.Warning?.Invoke(StringTable2.Get(1680994032));
                        return null;
                    }
                    if (node.Kind == NodeKind.NamedReference)
                        return StringTable2.Get(1680884555) + node.Name + StringTable2.Get(1680993842) + node.Value + StringTable2.Get(1680879801) + referenceName;
                    return StringTable2.Get(1680926992) + node.Value + StringTable2.Get(1680879801) + referenceName;

                case NodeKind.Ignored:
                    return null;

                default:
                    owner.Warning?.Invoke(string.Format(StringTable2.Get(1680993849), node.Kind));
                    return null;
            }
        }

        /// <summary>
        /// With names, "Outer+Inner" becomes "Outer.Inner", and a null ReflectionName gives null;
        /// without names the TypeName is returned unchanged.
        /// </summary>
        [return: NotNullIfNotNull("type")]
        private static string FormatTypeName(ChainNode type, bool usesNames)
        {
            if (type != null)
            {
                if (!usesNames)
                    return type.TypeName;
                // With names, nested type separators '+' become '.'.
                return type.ReflectionName?.Replace('+', '.');
            }
            return null;
        }

        /// <summary>
        /// The first attribute that matches wins, so if several attributes share an identity, the
        /// earlier one in the list supplies the name.
        /// </summary>
        private static string FindReferenceName(ItemIdentity identity, HashSet<string> names, IEnumerable<ScopeItem> attributes)
        {
            if (identity == null)
                return null;

            foreach (DependencyNode node in attributes.OfType<DependencyNode>())
            {
                ItemIdentity candidate = node.Identity;
                string name = node.Name;
                // Matches by reference identity, and only names present in the scope's own node
                // names qualify.
                if (ReferenceEquals(identity, candidate) && name != null && names.Contains(name))
                    return name;
            }
            return null;
        }

        /// <summary>
        /// When names are used, range ends are written as inclusive, so an exclusive end of 10 is
        /// stored as 9.
        /// </summary>
        private static int AdjustEnd(int end, bool usesNames)
        {
            if (!usesNames)
                return end;
            return end - 1;
        }

        /// <summary>
        /// Walks parent links to the topmost node and returns its name; a member with no parent
        /// yields null.
        /// </summary>
        private static string FindDeclaringName(MemberDefinition member)
        {
            ChainNode node = ((IDescriptor)member).Parent;
            if (node == null)
                return null;

            ChainNode current;
            do
            {
                current = node;
                node = ((IDescriptor)current).Parent;
            }
            while (node != null);

            return current.Name;
        }

        /// <summary>
        /// The inverse of ConvertFlags: Explicit maps to bit 1 and nothing else is stored.
        /// </summary>
        private static int ToFlagBits(RenameFlags flags)
        {
            int bits = 0;
            if ((flags & RenameFlags.Explicit) == RenameFlags.Explicit)
                bits |= 1;
            return bits;
        }

        /// <summary>
        /// The method block is begun lazily so methods with nothing to write produce no entry;
        /// every write inside a method must call this first.
        /// </summary>
        private void EnsureOpen(ref WriteState state, ref ScopeState scope)
        {
            if (!scope.isOpen)
            {
                tableWriter.BeginMethod(scope.scopeToken);
                scope.isOpen = true;
            }
        }

        /// <summary>
        /// Clamps this layout to the parent's bounds: a child spanning 5..30 inside a parent
        /// spanning 0..20 writes a range from 5 to 20. A child that exactly matches the parent's
        /// bounds opens no range of its own, but its renames and children are still written.
        /// CloseRange receives the layout's own end, adjusted by AdjustEnd, not the clamped end.
        /// </summary>
        private (int, int) WriteRange(FlatItem layout, bool isRoot, int start, int end, ref WriteState state, ref WriteCursor cursor, ref ScopeState scope)
        {
            // A parent range that starts after it ends is rejected before any range is opened.
            if (start > end)
                throw new ArgumentException(StringTable2.Get(1680993870));

            int rangeStart = Math.Max(start, layout.Start);
            int rangeEnd = Math.Min(end, layout.End);
            bool opened = false;

            // The root range always opens at 0 and is the only place where the method scope is
            // written, and only for methods without a signature.
            if (isRoot)
            {
                // The root call opens the method block before its first range, which is why the
                // isOpen checks later in WriteModule find it open.
                EnsureOpen(ref state, ref scope);
                rangeStart = 0;
                tableWriter.OpenRange(rangeStart);
                opened = true;
                if (!scope.hasSignature)
                {
                    if (scope.currentBodyRef?.Scope != null)
                        WriteScope(scope.currentBodyRef.Scope, ref state, ref scope);
                }
            }
            else if (rangeStart != start || rangeEnd != end)
            {
                tableWriter.OpenRange(rangeStart);
                opened = true;
            }

            if (!IsEmptyLayout(layout))
                WriteRenames((MemberDefinition)cursor.currentBody, layout, state.fieldRows, state.propertyRows, state.layoutOptions, state.contextRef);

            if (layout.HasChildren)
            {
                // FlattenChildren supplies the children to visit, and each one is written
                // recursively within this call's clamped bounds.
                foreach (FlatItem child in FlattenChildren(layout.Children))
                    WriteRange(child, false, rangeStart, rangeEnd, ref state, ref cursor, ref scope);
            }

            // Only ranges this call opened are closed, so open and close calls stay paired.
            if (opened)
                tableWriter.CloseRange(AdjustEnd(layout.End, state.usesNames));

            return (rangeStart, rangeEnd);
        }

        /// <summary>
        /// Picks the scope index for the method: reuse the last one, find an equal earlier scope,
        /// or write the entries and register this token. On a miss, TryGetValue sets selectedIndex
        /// to 0, which WriteModule reads as "wrote its own scope". For example, token 100 writes a
        /// new scope and keeps index 0; a later token 200 with equal entries under a different key
        /// gets 100, and its record stores 100.
        /// </summary>
        private void WriteScope(DependencyKey key, ref WriteState state, ref ScopeState scope)
        {
            // Consecutive methods with the same scope object and owner name reuse the last chosen
            // index, so the scope strings are not rebuilt or written again.
            if (ReferenceEquals(state.lastScope, key) && string.Equals(state.lastOwnerName, scope.ownerName, StringComparison.Ordinal))
            {
                scope.selectedIndex = state.lastScopeIndex;
            }
            else if (key != null)
            {
                // Counts for every level are appended to tokenList even when the scope is reused;
                // WriteModule writes them only when selectedIndex is 0 and clears them after each
                // method.
                string[] entries = BuildScopeEntries(state.tokenList, key, state.attributeList, state.prefixName, scope.ownerName, state.usesNames);
                // Identical entry arrays, compared element by element, share one scope; the first
                // method that wrote them supplies the index later methods refer to.
                if (state.scopeIndex.TryGetValue(entries, out scope.selectedIndex))
                {
                    state.lastScopeIndex = scope.selectedIndex;
                }
                else
                {
                    for (int i = 0; i < entries.Length; i++)
                        tableWriter.WriteString(entries[i]);
                    // A newly written scope is identified by the token of the method that wrote
                    // it.
                    state.lastScopeIndex = scope.scopeToken;
                    state.scopeIndex[entries] = scope.scopeToken;
                }
                state.lastScope = key;
                state.lastOwnerName = scope.ownerName;
            }

            // Only in names mode does a reused scope get a string that refers back to the index of
            // the method that wrote it.
            if (state.usesNames && scope.selectedIndex != 0)
                tableWriter.WriteString(StringTable2.Get(1680901887) + scope.selectedIndex.ToString());

            // Attribute strings are written only until some method has been recorded as the
            // instance, so they appear in the stream at most for the methods before it.
            if (lastInstance == 0)
            {
                foreach (DependencyNode attribute in state.attributeList)
                    tableWriter.WriteString(StringTable2.Get(1680993889) + attribute.Name + StringTable2.Get(1680879801) + attribute.Identity?.ToString());
            }
        }

        /// <summary>
        /// One instance serves a whole WriteModule call and is passed by reference, so the
        /// last-scope cache, the scope index and the row lists carry over from one method to the
        /// next.
        /// </summary>
        internal struct WriteState
        {
            public DependencyWalker writer;
            public List<FieldRecord> fieldRows;
            public List<PropertyRecord> propertyRows;
            public SingletonBase layoutOptions;
            public ProxyRoot contextRef;
            public bool usesNames;
            public DependencyKey lastScope;
            public string lastOwnerName;
            public int lastScopeIndex;
            public List<int> tokenList;
            public List<DependencyNode> attributeList;
            public string prefixName;
            public Dictionary<string[], int> scopeIndex;
        }

        /// <summary>
        /// Holds the method currently being written, for WriteRange to pass to WriteRenames.
        /// </summary>
        internal struct WriteCursor
        {
            public MethodItem currentBody;
        }

        /// <summary>
        /// WriteModule reassigns all six fields for each method, so nothing in it carries over from
        /// the previous method.
        /// </summary>
        internal struct ScopeState
        {
            public bool isOpen;
            public int scopeToken;
            public bool hasSignature;
            public IUpdater currentBodyRef;
            public string ownerName;
            public int selectedIndex;
        }
    }
}
