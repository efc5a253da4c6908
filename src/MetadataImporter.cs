/*
 * Builds in-memory model objects from the numbered tables of a metadata archive and serves them by
 * 1-based row index. The constructor takes the reader, name heaps and a table of presence bits
 * from the archive. The override taking a NamedItemCollection then fills the per-table arrays in a
 * fixed order, each step relying on arrays built before it. Rows of tables 27, 10 and 43 are
 * instead resolved on first request against a caller's SymbolBinding. A result that depended on
 * generic context is not cached: a shared sentinel marks its slot, and later calls rebuild it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Holds the shared importer state: the archive, its reader and heaps, and one array per table,
/// each indexed by row number minus one.
/// </summary>
internal abstract class MetadataImporter : ImporterBase
{
    private ArchiveSource source;
    private MetadataReader reader;
    private irx attributeReader;
    protected ResourceReader tables;
    protected ReaderContext names;
    protected MetadataTable flags;
    /// <summary>
    /// True when the high bit (128) of flagsByte is set; only then can ShouldSkip hide types,
    /// members and interface links from the collections they would otherwise join.
    /// </summary>
    protected bool isCompactFlagged;

    /// <summary>
    /// Tables loaded during import fill every slot here; memberRefs, typeRefs and typeBindings are
    /// only sized during import and get their slots filled lazily by the resolve methods.
    /// </summary>
    protected SceneNode[] types;
    protected ScopedItem[] methods;
    protected ScopedItem[] memberRefs;
    protected SymbolNode3[] properties;
    protected MarkupElement[] constants;
    protected ChainedNodeSource[] signatures;
    protected FieldBuilder[] typeSpecs;
    protected ChainedNode2[] genericParams;
    protected NamedElement[] typeRefs;
    protected SymbolEntry[] events;
    protected FlaggedNode[] fields;
    protected IArgumentList[] typeBindings;
    /// <summary>
    /// Row indices of table 1 whose LoadMethodRecord call is still running; a recursive request for
    /// one of them returns at once, which stops cycles between rows that point at each other.
    /// </summary>
    private readonly HashSet<int> loadingMethodRecords = new HashSet<int>();

    /// <summary>
    /// Sentinels stored in a cache slot when the value resolved for it depended on the caller's
    /// generic context; they are matched by reference, and a slot holding one is recomputed on
    /// every request instead of being returned.
    /// </summary>
    private static readonly ScopedItem contextDependentMemberRef = new ScopedItem(null, StringTable4.airm(-661692834), null);
    private static readonly NamedElement contextDependentTypeRef = new ScopedItem(null, StringTable4.airm(-661692802), null);
    private static readonly IArgumentList contextDependentTypeBinding = new IArgumentList(new AttributeProvider(StringTable4.airm(-661692905)));

    protected ObjectGraphReader binder;
    protected fse symbolFactory;
    protected IEncryptedWriter scope;

    /// <summary>
    /// Order matters here: names and flags come from the archive before anything reads them, and
    /// tables stays null when the archive has no reader, so every later table lookup depends on
    /// that reader existing.
    /// </summary>
    public MetadataImporter(ArchiveSource archive)
    {
        source = archive;
        reader = source.bfsx();
        names = source.bfsy().bkbs();
        flags = names.bkat().blfc();
        isCompactFlagged = (flags.flagsByte & 128) != 0;

        if (reader != null)
            tables = reader.GetResolver().yzs();

        // The factory and binder both receive this instance, so they can call back into the
        // importer even though the per-table arrays are only built during import.
        symbolFactory = new fse(this);
        binder = new ObjectGraphReader(names, this);
    }

    internal ITextSink GetGlobalScope()
    {
        return source.bfte().__nda6a061afd42af5fecd4f52e();
    }

    public ArchiveSource GetHost()
    {
        return source;
    }

    public ObjectGraphReader GetBinder()
    {
        return binder;
    }

    public ResourceReader GetTables()
    {
        return tables;
    }

    public fse GetSymbolFactory()
    {
        return symbolFactory;
    }

    public IEncryptedWriter GetScope()
    {
        return scope;
    }

    public void SetScope(IEncryptedWriter value)
    {
        scope = value;
    }

    public ReaderContext GetNames()
    {
        return names;
    }

    /// <summary>
    /// index is the 1-based row number: with 5 types, index 5 returns types[4] and index 6 returns
    /// null.
    /// </summary>
    public SceneNode GetType(uint index)
    {
        if (index > types.Length)
            return null;
        else
            return types[index - 1];
    }

    /// <summary>
    /// Serves rows of table 1, built by LoadMethodRecord, by the same 1-based rule as GetType.
    /// </summary>
    public ScopedItem GetMethod(uint index)
    {
        if (index > methods.Length)
            return null;
        else
            return methods[index - 1];
    }

    /// <summary>
    /// Resolves a row of table 27 from its blob and caches it. A real value is returned from the
    /// cache without locking; the lock guards the first resolution. When the slot holds the
    /// sentinel, the row is rebuilt for the caller's binding on each call.
    /// </summary>
    public ScopedItem ResolveMemberRef(uint index, SymbolBinding binding, ReentryFlag reentry)
    {
        if (index > memberRefs.Length)
            return null;

        int i = (int)(index - 1);
        bool cached = false;
        ScopedItem result = memberRefs[i];

        // First, unlocked check; a non-sentinel value is already complete and can be returned
        // without taking the lock.
        if (result != null)
        {
            if ((object)result != contextDependentMemberRef)
                return result;
            else
                cached = true;
        }

        // Inside the lock the slot is read again, so that two threads racing on an empty slot see
        // a value stored by whichever finished first.
        lock (this)
        {
            if (!cached)
            {
                result = memberRefs[i];
                if (result != null)
                {
                    if ((object)result != contextDependentMemberRef)
                        return result;
                    else
                        cached = true;
                }
            }

            // The row's ncc field locates the signature blob, which the binder decodes into the
            // frame used below.
            var record = tables.GetEntry27()[i];
            var frame = binder.ReadClassRecord(record.ncc);

            // Sentinel case: rebuild with the caller's own reentry flag so that the context
            // dependence reaches the caller, and store nothing.
            if (cached)
            {
                return result = ResolveMemberRefCore(frame, i, binding, reentry);
            }

            // Slow path.
            var flag = new ReentryFlag();
            result = ResolveMemberRefCore(frame, i, binding, flag);
            memberRefs[i] = flag.IsContextDependent ? contextDependentMemberRef : result;
            // Propagates the dependence upward so that an enclosing cache also avoids storing a
            // value built from this context-bound result.
            if (reentry != null && flag.IsContextDependent)
                reentry.IsContextDependent = true;
            return result;
        }
    }

    /// <summary>
    /// Resolves the frame's type node, wraps it in the frame's modifiers, and stamps the item with
    /// a TypeSpec handle carrying the zero-based row index.
    /// </summary>
    private ScopedItem ResolveMemberRefCore(Frame2 frame, int index, SymbolBinding binding, ReentryFlag reentry)
    {
        var result = ResolveAttributeValue(frame.argt, binding, reentry);
        result = ApplyDecorators(frame.argr, result, binding);
        result.WriteOwner(PackedHandle.Create(HandleKind.TypeSpec, index));
        return result;
    }

    /// <summary>
    /// Serves rows of table 4, built by LoadConstants, by the same 1-based rule.
    /// </summary>
    public MarkupElement GetConstant(uint index)
    {
        if (index > constants.Length)
            return null;
        else
            return constants[index - 1];
    }

    /// <summary>
    /// Serves the properties array, built from table 6 by LoadProperties, by the same 1-based rule.
    /// </summary>
    public SymbolNode3 GetField(uint index)
    {
        if (index > properties.Length)
            return null;
        else
            return properties[index - 1];
    }

    /// <summary>
    /// Returns true only when the compact flag is set, both checks on the item pass, and the item's
    /// name starts with a fixed prefix under ordinal comparison; in every other case the item is
    /// kept.
    /// </summary>
    protected bool ShouldSkip(IBindable item)
    {
        if (!isCompactFlagged)
            return false;

        if (!item.__nf5b3b04bc8405539b57f1f4c() ||
            !item.HasFlag4096())
            return false;

        // The cast assumes that any item passing the two checks above also implements IContainer3.
        return ((IContainer3)item).__n61fc76f65f948836487106a2().StartsWith(StringTable4.airm(-661692875), StringComparison.Ordinal);
    }

    /// <summary>
    /// Resolves a row of table 10 lazily. The row's arvn handle names the parent and selects how
    /// the arvp signature blob is read. A parent of kind TypeRef, TypeDef or TypeSpec yields a
    /// Descriptor or an AttributeProvider whose generic context is the parent; a parent of kind
    /// MethodDef yields a provider named after that properties row. The cache follows the sentinel
    /// rule of ResolveMemberRef, but without a lock.
    /// </summary>
    public NamedElement GetTypeRef(uint index, SymbolBinding binding, ReentryFlag reentry)
    {
        if (index > typeRefs.Length)
            return null;

        int i = (int)(index - 1);
        NamedElement result = typeRefs[i];
        var cached = false;
        if (result != null)
        {
            if ((object)result != contextDependentTypeRef)
                return result;
            else
                cached = true;
        }
        // In the sentinel case flag stays null, so nested resolution is not tracked; the caller is
        // marked as context dependent further down anyway.
        ReentryFlag flag = !cached ? new ReentryFlag() : null;

        var record = tables.GetEntry10()[i];
        var methodSpec = binder.ReadRecordByKind(record.arvn.GetKind(), record.arvp);
        var kind = record.arvn.GetKind();

        if (kind == HandleKind.TypeRef || kind == HandleKind.TypeDef || kind == HandleKind.TypeSpec)
        {
            var owner = ResolveSymbol(record.arvn, binding, flag);
            // The binding is cloned so that retargeting it below does not change the caller's
            // binding.
            var context = binding.Clone();
            // For a generic instance parent, the chain of wrapped items is unwrapped down to the
            // innermost one and made the target, so that Var entries in the member signature
            // resolve against that item's own parameter list rather than the instance's arguments.
            if (owner is IBindingList)
            {
                ScopedItem baseItem = owner;
                while (baseItem is IBindingList list) baseItem = list.__nd5f260604f7d41bc459262c2();
                context.Target(baseItem);
            }

            if (methodSpec is TypeRecord typeRecord)
            {
                var instance = ResolveAttributeValue(typeRecord.adob, context, null);
                var func = ApplyDecorators(typeRecord.adoa, instance, context);
                // The name comes from the string heap at record.arvo.
                result = new Descriptor(names.bkat().blfb()[record.arvo], owner, func);
            }
            else
            {
                // Any signature that is not a TypeRecord is cast to NodeBase3, and a signature of
                // another type would make that cast throw InvalidCastException.
                var methodSpecX = (NodeBase3)methodSpec;
                result = CreateProvider(methodSpecX, names.bkat().blfb()[record.arvo], owner, context);
            }
        }
        else if (kind == HandleKind.MethodDef)
        {
            // A MethodDef parent is resolved through the properties array; the provider takes that
            // row's name and base reference and an empty binding.
            var type = GetField(record.arvn.GetOffset());
            result = CreateProvider((NodeBase3)methodSpec, type.LabelCore(), type.BaseReference(), new SymbolBinding());
        }

        result.WriteOwner(PackedHandle.Create(HandleKind.MemberRef, i));

        // Every result built here, including each rebuild of a sentinel slot, is added to the
        // archive's bfss collection under a lock on the archive.
        lock (source)
            source.bfss().Add(result);

        // The slot already held the sentinel, so the caller is always marked as context dependent,
        // and nothing is stored.
        if (cached)
        {
            if (reentry != null)
                reentry.IsContextDependent = true;

            return result;
        }
        else
        {
            typeRefs[i] = flag.IsContextDependent ? contextDependentTypeRef : result;
            if (reentry != null && flag.IsContextDependent)
                reentry.IsContextDependent = true;
            return result;
        }
    }

    /// <summary>
    /// Builds a signature provider: flags from the node, owner kept in ExtraInfo, its own generic
    /// parameters when the node declares them, the return part, then parameters 0 to Depth-1 in
    /// order.
    /// </summary>
    private AttributeProvider CreateProvider(NodeBase3 node, string name, ScopedItem dtp, SymbolBinding binding)
    {
        var result = new AttributeProvider(name, node.IsLeaf, node.IsRoot, node.Owner);
        result.ExtraInfo = dtp;

        if (node is ValueRecord2 valueRecord)
        {
            // For a ValueRecord2 with lzl = 2, two FlaggedNode entries numbered 0 and 1 are added,
            // so MVar indices 0 and 1 in this signature resolve to them.
            var chunkedArgumentsCount = valueRecord.lzl;
            if (chunkedArgumentsCount > 0)
            {
                for (var j = 0; j < chunkedArgumentsCount; j++)
                    result.__n43adec0fd0cfcbd0da11172e().Add(new FlaggedNode(j, result));
            }
        }

        // The binding's declaration changes only when entries exist, so that MVar nodes look up
        // this provider's list; otherwise the caller's declaration stays in effect.
        if (result.__n43adec0fd0cfcbd0da11172e().Count > 0)
            binding.Declaration(result);

        // The return part is bound before any parameter, then the provider itself is passed to
        // alpl on the parameter list before the parameters are added.
        result.__n5b50f07fd2375d66ca7d063f(BindPropertyAccessor(node, binding, null));
        result.__n552f2012037fde424d74e8c6().alpl(result);

        for (var i = 0; i < node.Depth; i++)
        {
            var parameter = node.Children[i];
            var entry = CreateParameter(i, parameter, binding, null);
            entry.SetSignature(result);
            result.__n552f2012037fde424d74e8c6().Add(entry);
        }

        LinkDeclaringType(result, node);

        return result;
    }

    /// <summary>
    /// For a ValueRecord2, wraps the owner of the parameter at position lzk in an mk node. With
    /// three parameters, lzk = 1 wraps the second one, while lzk = -1 or 3 changes nothing.
    /// </summary>
    public static void LinkDeclaringType(IFlagged target, NodeBase3 methodSpec)
    {
        ValueRecord2 chunkedMethodSpec = methodSpec as ValueRecord2;
        if (chunkedMethodSpec == null)
            return;

        var chunkedParameterIndex = chunkedMethodSpec.lzk;
        if (chunkedParameterIndex < 0 || chunkedParameterIndex >= target.__n552f2012037fde424d74e8c6().Count)
            return;

        var param = target.__n552f2012037fde424d74e8c6()[chunkedParameterIndex];
        var elementType = new mk(param.GetOwner());
        param.SetOwner(elementType);
    }

    public ChainedNode2 GetGenericParam(uint index)
    {
        if (index > genericParams.Length)
            return null;
        else
            return genericParams[index - 1];
    }

    public ChainedNodeSource GetSignature(uint index)
    {
        if (index > signatures.Length)
            return null;
        else
            return signatures[index - 1];
    }

    public FieldBuilder GetTypeSpec(uint index)
    {
        if (index > typeSpecs.Length)
            return null;
        else
            return typeSpecs[index - 1];
    }

    public SymbolEntry GetEvent(uint index)
    {
        if (index > events.Length)
            return null;
        else
            return events[index - 1];
    }

    public FlaggedNode GetFieldDef(uint index)
    {
        if (index > fields.Length)
            return null;
        else
            return fields[index - 1];
    }

    /// <summary>
    /// Resolves a row of table 43 lazily. record.Table picks the generic owner (a properties row
    /// for MethodDef, a table 10 row for MemberRef), and the argument list from record.Flags is
    /// resolved into the new IArgumentList. Results tied to generic context get the sentinel, as in
    /// the other lazy tables. Unlike them, this method takes no reentry flag and so reports nothing
    /// upward.
    /// </summary>
    public IArgumentList ResolveTypeBinding(uint index, SymbolBinding binding)
    {
        if (index > typeBindings.Length)
            return null;

        int i = (int)(index - 1);
        bool cached = false;
        var result = typeBindings[i];

        if (result != null)
        {
            if ((object)result != contextDependentTypeBinding)
                return result;
            else
                cached = true;
        }

        ReentryFlag flag = !cached ? new ReentryFlag() : null;

        var record = tables.GetEntry43()[i];
        var methodSpec = binder.ReadGraphNode(record.Flags);

        AttributeProvider type;
        if (record.Table.GetKind() == HandleKind.MethodDef)
        {
            type = GetField(record.Table.GetOffset());
        }
        else if (record.Table.GetKind() == HandleKind.MemberRef)
        {
            // The result of GetTypeRef is cast to AttributeProvider, so this branch expects the
            // CreateProvider form.
            type = (AttributeProvider)GetTypeRef(record.Table.GetOffset(), binding, flag);
        }
        else
            throw new OwnershipException(StringTable4.airm(-661692730));

        result = new IArgumentList(type);

        // Called with the owner and the argument count akmv before the arguments are resolved, the
        // same step the Var and MVar branches take before they index a collection.
        binding.PadCollection(type, methodSpec.ymd.akmv);

        foreach (var genericParameter in methodSpec.ymd.akmw)
        {
            var gparam = ResolveFieldEntry(genericParameter, binding, flag);
            result.__n7a74e778d3e9aba3df85f3d5().Add(gparam);
        }

        // Sentinel case: the rebuilt list is returned without being stored.
        if (cached)
            return result;
        else
        {
            typeBindings[i] = flag.IsContextDependent ? contextDependentTypeBinding : result;
            return result;
        }
    }

    /// <summary>
    /// An offset of 0 means no reference and yields null. TypeRef reads the table 1 array, TypeSpec
    /// resolves a table 27 row with the given context, TypeDef reads types, and any other kind
    /// yields null.
    /// </summary>
    public ScopedItem ResolveSymbol(PackedHandle handle, SymbolBinding binding, ReentryFlag reentry)
    {
        if (handle.GetOffset() == 0)
            return null;

        switch (handle.GetKind())
        {
            case HandleKind.TypeRef:
                return GetMethod(handle.GetOffset());
            case HandleKind.TypeSpec:
                return ResolveMemberRef(handle.GetOffset(), binding, reentry);
            case HandleKind.TypeDef:
                return GetType(handle.GetOffset());
        }

        return null;
    }

    public ScopedItem ResolveByName(string name)
    {
        return source.bfte().ResolveName(name);
    }

    /// <summary>
    /// Maps a handle kind to its table array, one array per kind: TypeRef, TypeDef, Field,
    /// MethodDef, Event, Property and Param. Unlike ResolveSymbol, an unlisted kind throws
    /// NotSupportedException.
    /// </summary>
    public IEmittable ResolveEntity(PackedHandle handle)
    {
        switch (handle.GetKind())
        {
            case HandleKind.TypeRef:
                return GetMethod(handle.GetOffset());
            case HandleKind.TypeDef:
                return GetType(handle.GetOffset());
            case HandleKind.Field:
                return GetConstant(handle.GetOffset());
            case HandleKind.MethodDef:
                return GetField(handle.GetOffset());
            case HandleKind.Event:
                return GetSignature(handle.GetOffset());
            case HandleKind.Property:
                return GetGenericParam(handle.GetOffset());
            case HandleKind.Param:
                return GetEvent(handle.GetOffset());
        }

        throw new System.NotSupportedException(StringTable4.airm(-661692676));
    }

    /// <summary>
    /// The binder decodes the raw bytes into a custom attribute value for the provider, and
    /// BuildItemContainer turns that value into the container; the flag is only passed on to the
    /// binder.
    /// </summary>
    public ItemContainer CreateBinaryData(AttributeProvider provider, byte[] bytes, bool flag)
    {
        var value = binder.ReadObjectStream(bytes, provider, flag);
        return BuildItemContainer(provider, bytes, value);
    }

    public ItemContainer CreateBinaryDataDefault(AttributeProvider provider, byte[] bytes)
    {
        return CreateBinaryData(provider, bytes, false);
    }

    /// <summary>
    /// Forwards to the import overload with the archive's bfsq collection.
    /// </summary>
    public override void __n33ceefa87f9c4801e18823dd(ArchiveSource archive)
    {
        __n33ceefa87f9c4801e18823dd(archive.bfsq());
    }

    /// <summary>
    /// Runs the import in dependency order: types first, then interface links, table 1 rows, the
    /// lazy-table allocations, properties, generic parameter rows, parents, property signatures,
    /// constants, and last the table 10 allocation. A step that resolves handles needs every array
    /// it can reach to exist already.
    /// </summary>
    public override void __n33ceefa87f9c4801e18823dd(NamedItemCollection collection)
    {
        var typeDefs = tables.GetEntry2();
        types = new SceneNode[typeDefs.alxs().Count];

        for (var i = 0; i < typeDefs.alxs().Count; i++)
        {
            var typeDef = typeDefs[i];
            // Each type takes two names from the string heap plus the arvd value; the handle
            // stamped next holds the zero-based index, while GetType takes index + 1.
            var type = new SceneNode(names.bkat().blfb()[typeDef.arve], names.bkat().blfb()[typeDef.arvf], typeDef.arvd);
            type.WriteOwner(PackedHandle.Create(HandleKind.TypeDef, i));
            types[i] = type;
        }

        if (flags.HasBit(41))
        {
            // In each row of table 41, the length and position fields are both used as 1-based
            // type indices: the first type receives the second through alos.
            PointerTypeNode interfaces = tables.GetEntry41();

            for (var index = 0; index < interfaces.alxs().Count; index++)
            {
                var interface_  = interfaces[index];
                var implementer = GetType(interface_.length);
                var baseInterface = GetType(interface_.position);

                // A hidden type is never linked to another type, but the row that would use it
                // still calls GetType, so every index stays valid.
                if (!ShouldSkip(baseInterface))
                {
                    implementer.GetAttributes().alos(baseInterface);
                }
            }
        }

        // The types array keeps every row so that handle indices stay aligned; only the collection
        // leaves out skipped ones.
        foreach (var item in types)
        {
            if (!ShouldSkip(item))
                collection.AddItem(item);
        }

        {
            if (flags.HasBit(1))
            {
                var methodSpecs = tables.GetEntry1();
                methods = new ScopedItem[methodSpecs.alxs().Count];
                for (var i = 0; i < methodSpecs.alxs().Count; i++)
                {
                    // A row may load an earlier or later row first through recursion, and rows
                    // already loaded are skipped.
                    LoadMethodRecord(methodSpecs, i);
                }
            }
            else
            {
                // With bit 1 absent the array is empty, so GetMethod returns null for every
                // positive index.
                methods = Array.Empty<ScopedItem>();
            }

            AllocateMemberRefs();
            AllocateTypeBindings();
            // Properties come before fields because LoadFields uses properties rows as owners for
            // MethodDef scopes.
            LoadProperties();
            LoadFields();

            {
                for (var i = 0; i < typeDefs.alxs().Count; i++)
                {
                    var td = typeDefs[i];
                    var type = types[i];

                    // Parents are resolved only now, because ResolveSymbol may reach the table 1
                    // rows or table 27 slots allocated above. Each binding targets the type
                    // itself, so its own generic parameters are in scope.
                    type.SetParent(ResolveSymbol(td.arvg, new SymbolBinding(type), null));
                }

                // Must follow LoadFields: signature resolution through Var and MVar indexes the
                // parameter lists that LoadFields filled.
                LinkProperties();
                LoadConstants();
                AllocateTypeRefs();
            }
        }
    }

    /// <summary>
    /// Builds the reference for one row of table 1. The row's Target handle picks its scope from
    /// the archive's lists by kind; a TypeRef target makes this row nested under another row. For
    /// rows 3 and 5 that target each other, loading 3 recurses into 5. Row 5's request for row 3
    /// returns early, so 5 gets no owner or scope, and 3 then takes 5 as its owner.
    /// </summary>
    private void LoadMethodRecord(LabelNodeType moduleRef, int index)
    {
        if (index >= moduleRef.alxs().Count)
            return;

        if (methods[index] != null)
            return;

        if (!loadingMethodRecords.Add(index))
            return;

        var moduleRecord = moduleRef[index];

        ITextSink scope = null;
        ScopedItem owner = null;

        if (moduleRecord.Target.GetOffset() != 0)
        {
            // Target offsets are 1-based; the scope lists and the recursive call take zero-based
            // positions.
            var scopeIndex = (int)(moduleRecord.Target.GetOffset() - 1);

            switch (moduleRecord.Target.GetKind())
            {
                case HandleKind.AssemblyRef:
                    scope = source.bfsn()[scopeIndex];
                    break;

                case HandleKind.ModuleRef:
                    scope = source.bfso()[scopeIndex];
                    break;

                case HandleKind.Module:
                    scope = source.bfsu().bjgo()[scopeIndex];
                    break;

                case HandleKind.TypeRef:
                    LoadMethodRecord(moduleRef, scopeIndex);
                    // GetMethod takes the 1-based offset, which matches the zero-based slot just
                    // loaded.
                    owner = GetMethod(moduleRecord.Target.GetOffset());
                    if (owner != null)
                    {
                        scope = owner.__n6dfbe20226196d20abedf0db();
                    }
                    break;
            }
        }

        // The index is released before the reference is built, so the set only ever holds rows
        // that are still being resolved.
        loadingMethodRecords.Remove(index);

        var reference = new ScopedItem(names.bkat().blfb()[moduleRecord.End], names.bkat().blfb()[moduleRecord.Begin], scope);
        reference.WriteOwner(PackedHandle.Create(HandleKind.TypeRef, index));

        if (owner != null)
            reference.ExtraInfo = owner;

        methods[index] = reference;
        // Every reference is registered with the archive through bfsr().ryf as it is created.
        source.bfsr().ryf(reference);
    }

    /// <summary>
    /// Only sizes the cache; with bit 27 absent the field keeps whatever value it had.
    /// </summary>
    private void AllocateMemberRefs()
    {
        if (!flags.HasBit(27))
            return;

        var mf = tables.GetEntry27();
        memberRefs = new ScopedItem[mf.alxs().Count];
    }

    private void AllocateTypeBindings()
    {
        if (!flags.HasBit(43))
            return;

        var methodSpecs = tables.GetEntry43();
        typeBindings = new IArgumentList[methodSpecs.alxs().Count];
    }

    /// <summary>
    /// Creates one FlaggedNode per row of table 42 and appends it to its owner's list, which the
    /// Var and MVar fallback paths index. Rows for the same owner land in row order, so the second
    /// row appended to an empty list sits at position 1. A scope of any kind other than MethodDef
    /// or TypeDef throws.
    /// </summary>
    private void LoadFields()
    {
        if (!flags.HasBit(42))
            return;

        var fieldRows = tables.GetEntry42();
        fields = new FlaggedNode[fieldRows.alxs().Count];

        for (var i = 0; i < fieldRows.alxs().Count; i++)
        {
            var field = fieldRows[i];

            IElement scope;
            if (field.Scope.GetKind() == HandleKind.MethodDef)
                scope = GetField(field.Scope.GetOffset());
            else if (field.Scope.GetKind() == HandleKind.TypeDef)
                scope = GetType(field.Scope.GetOffset());
            else    
                throw new OwnershipException(StringTable4.airm(-661692766));

            var type = new FlaggedNode((int)field.Code, scope);

            type.alcv(field.Owner);

            type.LabelCore(GetNames().bkat().blfb()[field.Token]);
         
            type.WriteOwner(PackedHandle.Create(HandleKind.GenericParam, i));

            scope.__n43adec0fd0cfcbd0da11172e().Add(type);

            fields[i] = type;
        }
    }

    /// <summary>
    /// Builds table 4 rows and gives them to their types. Type i owns rows from its arvh up to the
    /// next type's arvh, or up to count + 1 for the last type. With arvh values 1, 4, 4 over 6
    /// rows, type 0 gets rows 1-3, type 1 none, and type 2 rows 4-6.
    /// </summary>
    private void LoadConstants()
    {
        var typeDefs = tables.GetEntry2();

        if (!flags.HasBit(4))
        {
            constants = Array.Empty<MarkupElement>();
            return;
        }

        var methodDefs = tables.GetEntry4();
        constants = new MarkupElement[methodDefs.alxs().Count];

        for (var i = 0; i < types.Length; i++)
        {
            var type = types[i];
            // The binding targets the owning type, so Var references in the row's signature
            // resolve against that type's parameters.
            var context = new SymbolBinding(type);

            var end = i == typeDefs.alxs().Count - 1 ? (int)methodDefs.alxs().Count + 1 : (int)typeDefs[i + 1].arvh;

            for (var j = (int)typeDefs[i].arvh; j < end; j++)
            {
                var methodDef = methodDefs[j - 1];
                var methodSpec = binder.ReadTypeRecord(methodDef.alxo);
                var method = new MarkupElement(names.bkat().blfb()[methodDef.alxn], ResolveAttributeValue(methodSpec.adob, context, null), methodDef.alxm);
                method.WriteOwner(PackedHandle.Create(HandleKind.Field, j - 1));

                // Modifiers are applied only when present; sxa is read, wrapped, and written back.
                if (methodSpec.adoa.Length > 0)
                    method.sxa(ApplyDecorators(methodSpec.adoa, method.sxa(), context));

                if (!ShouldSkip(method))
                    type.GetMethods().aldc(method);

                // Hidden rows are still stored, so the Field handle index j - 1 always finds its
                // row.
                constants[j - 1] = method;
            }
        }
    }

    /// <summary>
    /// Creates the bare properties objects (name, alok, aloi, aloj) and their MethodDef handles;
    /// their signatures are bound later by LinkProperties, after LoadFields has used these objects
    /// as owners.
    /// </summary>
    private void LoadProperties()
    {
        if (!flags.HasBit(6))
        {
            properties = Array.Empty<SymbolNode3>();
            return;
        }

        var typeRefs = tables.GetEntry6();
        properties = new SymbolNode3[typeRefs.alxs().Count];

        for (var i = 0; i < typeRefs.alxs().Count; i++)
        {
            var typeRef = typeRefs[i];
            var type = new SymbolNode3(names.bkat().blfb()[typeRef.alol], typeRef.alok);

            type.ayvt(typeRef.aloi);
            type.ayvt(typeRef.aloj);

            type.WriteOwner(PackedHandle.Create(HandleKind.MethodDef, i));

            properties[i] = type;
        }
    }

    /// <summary>
    /// Gives each properties row to its type, using the same arvi range rule as LoadConstants, and
    /// binds its signature. Table 8 rows are paired with the signature's parameters: the range runs
    /// from the row's alon up to the next row's alon. With alon 5 and a next alon of 8, zero-based
    /// rows 4-6 are available. If row 4 has alop 0, it becomes the return entry and rows 5 and 6
    /// pair with parameters 0 and 1; a third parameter gets an unnamed entry.
    /// </summary>
    private void LinkProperties()
    {
        var typeDefs = tables.GetEntry2();

        if (!flags.HasBit(6))
        {
            properties = Array.Empty<SymbolNode3>();
            return;
        }

        var typeRefs = tables.GetEntry6();
        var typeSpecs = tables.GetEntry8();

        if (!flags.HasBit(8))
            events = Array.Empty<SymbolEntry>();
        else
            events = new SymbolEntry[typeSpecs.alxs().Count];

        SymbolNode3 type;

        for (var i = 0; i < types.Length; i++)
        {
            var scope = types[i];

            var end = i == typeDefs.alxs().Count - 1 ? typeRefs.alxs().Count + 1 : (int)typeDefs[i + 1].arvi;

            for (var j = (int)typeDefs[i].arvi; j < end; j++)
            {
                var typeRef = typeRefs[j - 1];

                type = properties[j - 1];

                if (!ShouldSkip(type))
                {
                    // Rows passing HasResolvableName go to the type's properties list; the rest go
                    // to its events list.
                    if (type.HasResolvableName())
                        scope.GetProperties().adug(type);
                    else
                        scope.GetEvents().ncz(type);
                }

                var genericContext = new SymbolBinding(type);

                var methodSpec = binder.ReadValueRecord(typeRef.alom);

                type.__n552f2012037fde424d74e8c6(methodSpec.IsLeaf);
                type.__na5e98822daf3fe37e5ed74bd(methodSpec.IsRoot);
                type.__n552f2012037fde424d74e8c6(methodSpec.Owner);


                var parameterStart = j == typeRefs.alxs().Count ? events.Length + 1 : (int)typeRefs[j].alon;
                SymbolEntry spec = null;
                var specStart = (int)typeRef.alon - 1;

                // An alon of 0 gives -1 here; moving it to the end of the range means no table 8
                // row is used for this signature.
                if (specStart < 0)
                    specStart = parameterStart;
                if (typeSpecs != null && specStart < parameterStart - 1)
                {
                    var specRef = typeSpecs[specStart];
                    if (specRef != null && specRef.alop == 0)
                    {
                        spec = new SymbolEntry(names.bkat().blfb()[specRef.aloq], 0, specRef.aloo, null);
                        spec.SetSignature(type);
                        events[specStart] = spec;
                        ++specStart;
                    }
                }

                for (var k = 0; k < methodSpec.Depth; k++)
                {
                    var parameterIndex = specStart + k;
                    var specRef = default(ElementTypeInfo);

                    if (typeSpecs != null && parameterIndex < parameterStart - 1)
                    {
                        specRef = typeSpecs[parameterIndex];
                    }

                    var args = methodSpec.Children[k];

                    SymbolEntry parameter;
                    if (specRef != null)
                    {
                        parameter = CreateEventParameter(names.bkat().blfb()[specRef.aloq], (int)specRef.alop, specRef.aloo, args, genericContext);
                        parameter.WriteOwner(PackedHandle.Create(HandleKind.Param, parameterIndex));

                        events[parameterIndex] = parameter;
                    }
                    else
                    {
                        // Parameters with no table 8 row get an unnamed entry numbered k + 1.
                        parameter = CreateParameter(k + 1, args, genericContext, null);
                    }

                    parameter.SetSignature(type);
                    type.__n552f2012037fde424d74e8c6().Add(parameter);
                }

                type.__n5b50f07fd2375d66ca7d063f(BindPropertyAccessor(methodSpec, genericContext, null));

                var alters = type.__n552f2012037fde424d74e8c6();
                alters.alpl(type);

                // When a return entry exists it is also passed to alpl, and then bjct is handed to
                // ayxp on bjcu.
                if (spec != null)
                {
                    alters.alpl(spec);
                    alters.bjcu().ayxp(alters.bjct());
                }
            }
        }

        // A value from the image header, converted by fse.aljx, is used as a 1-based properties
        // index; only an index within range is registered with the archive.
        var entryPointIndex = fse.aljx((int)reader.GetImage().bkbq().yyl);
        if (entryPointIndex > 0 && entryPointIndex <= properties.Length)
        {
            var entryPoint = GetField((uint)entryPointIndex);
            source.bfsu().amau(entryPoint);
            source.tez(entryPoint);
        }
    }

    /// <summary>
    /// Only sizes the table 10 cache; slots are filled by GetTypeRef.
    /// </summary>
    private void AllocateTypeRefs()
    {
        if (!flags.HasBit(10))
            return;

        var blobs = tables.GetEntry10();
        typeRefs = new NamedElement[blobs.alxs().Count];
    }

    /// <summary>
    /// Turns each row of table 39 into a ResolvedSymbol in two passes. The first pass creates every
    /// object, so that the second can link rows whose Target is ExportedType to the row at that
    /// 1-based offset, whatever their order. Linked rows take their base's scope, since
    /// ResolveEventScope returned null for them.
    /// </summary>
    public override void __n33ceefa87f9c4801e18823dd(NamedItemCollection2 collection)
    {
        if (!flags.HasBit(39))
            return;

        var events = tables.GetEntry39();
        var eventCount = events.alxs().Count;

        var dtpEvents = new ResolvedSymbol[eventCount];

        for (var i = 0; i < eventCount; i++)
        {
            var event_ = events[i];
            var dtpEvent = new ResolvedSymbol(names.bkat().blfb()[event_.Length], names.bkat().blfb()[event_.Flags], event_.Header, ResolveEventScope(event_.Target));
            dtpEvents[i] = dtpEvent;
        }

        for (var i = 0; i < eventCount; i++)
        {
            var sourceEvent = events[i];

            if (sourceEvent.Target.GetKind() == HandleKind.ExportedType)
            {
                var destEvent = dtpEvents[i];
                var destBase = dtpEvents[(int)sourceEvent.Target.GetOffset() - 1];
                destEvent.SetBaseReference(destBase);
                destEvent.asbo(destBase.__n6dfbe20226196d20abedf0db());
            }
        }

        for (var i = 0; i < dtpEvents.Length; i++)
        {
            var dtpEvent = dtpEvents[i];
            if (dtpEvent != null)
                collection.AddItem(dtpEvent);
        }
    }

    /// <summary>
    /// AssemblyRef uses the host's list at offset - 1, File goes through ResolveFileDetail, and
    /// ExportedType gives null for the caller to fill; any other kind throws.
    /// </summary>
    private ITextSink ResolveEventScope(PackedHandle handle)
    {
        switch (handle.GetKind())
        {
            case HandleKind.AssemblyRef:
                return GetHost().bfsn()[(int)handle.GetOffset() - 1];
            case HandleKind.File:
                return ResolveFileDetail(handle);
            case HandleKind.ExportedType:
                return null;
        }

        throw new System.NotSupportedException();
    }

    /// <summary>
    /// Looks up the name of a table 38 row among the host's bfso entries by string equality, and
    /// appends a new DetailInfo when none matches, so repeated names share one object. With bit 38
    /// absent the result is null.
    /// </summary>
    private DetailInfo ResolveFileDetail(PackedHandle handle)
    {
        if (!flags.HasBit(38))
            return null;

        TripleRecord2 exportedType = GetTables().GetEntry38()[(int)handle.GetOffset() - 1];
        var name = names.bkat().blfb()[exportedType.aryd];

        var exportedTypes = GetHost().bfso();
        for (var j = 0; j < exportedTypes.Count; j++)
        {
            var target = exportedTypes[j];
            if (target.__n7dab9e400cc86a60c0d63b41() == name)
            {
                return target;
            }
        }

        var exportedTypeReference = new DetailInfo(name);
        exportedTypes.Add(exportedTypeReference);
        return exportedTypeReference;
    }

    /// <summary>
    /// In the array form a null element list gives null, and otherwise an object[] of length aknn
    /// holds each element's value. In the scalar form only the first element's value is used.
    /// </summary>
    private static object GetBlockValue(CustomAttributeValue.FieldBlock block)
    {
        if (block.aknm)
        {
            if (block.akno == null)
                return null;

            var arr = new object[block.aknn];
            for (var i = 0; i < arr.Length; i++)
                arr[i] = block.akno[i].akob;
            return arr;
        }
        else
        {
            return block.akno[0].akob;
        }
    }

    /// <summary>
    /// The array form wraps the first element's type in a RangeSet; with no elements the element
    /// type falls back to a lookup by kind, then by a fixed name.
    /// </summary>
    private ScopedItem ResolveBlockType(CustomAttributeValue.FieldBlock block, ArgumentKind2 kind)
    {
        if (block.aknm)
        {
            if (block.aknn == 0 || block.akno == null)
                return new RangeSet(source.bfte().ResolveByKind(kind) ?? ResolveByName(StringTable4.airm(-662213614)));
            else
                return new RangeSet(block.akno[0].akoc);
        }
        else
        {
            return block.akno[0].akoc;
        }
    }

    private ScopedItem ResolveArgumentType(CustomAttributeValue.ArgumentValue argument)
    {
        return ResolveBlockType(argument.aknu, argument.akns);
    }

    /// <summary>
    /// Builds the container for a decoded attribute value. If aknj is false, the container is made
    /// inactive and keeps the raw bytes. Otherwise positional values are added in order, and each
    /// named value is filed under its name aknt in one of two maps.
    /// </summary>
    protected ItemContainer BuildItemContainer(AttributeProvider method, byte[] bytes, CustomAttributeValue xml)
    {
        var body = new ItemContainer(method);

        if (!xml.aknj)
        {
            body.SetActive(false);
            body.SetPayload(bytes);
            return body;
        }

        var regionIndices = xml.akng;
        var n = regionIndices.Length;

        if (n > 0)
        {
            for (var i = 0; i < n; i++)
            {
                var ri = regionIndices[i];
                // Positional values pass ArgumentKind2.End as the fallback kind for empty arrays.
                body.EnsureEntries().Add(new IConstraintArgument(GetBlockValue(ri), ResolveBlockType(ri, ArgumentKind2.End)));
            }
        }

        foreach (var variable in xml.akni)
        {
            var value = GetBlockValue(variable.aknu);

            System.Collections.Generic.IDictionary<string, hdm> collection;

            if (variable.aknq)
                collection = body.PrimaryMap();
            else if (variable.aknr)
                collection = body.SecondaryMap();
            else
                throw new OwnershipException(StringTable4.airm(-661692589));

            // Assignment by indexer means a later value with the same name replaces an earlier
            // one; the boolean records whether the argument kind was Boxed.
            collection[variable.aknt] = new hdm(new IConstraintArgument(value, ResolveArgumentType(variable)), variable.akns == ArgumentKind2.Boxed);
        }

        return body;
    }

    /// <summary>
    /// Walks a pointer node in step with its resolved ScopeNode2 and applies the node's ariq
    /// modifiers to the element, which ResolveAttributeValue left without them. Recursion continues
    /// on the element as it was before tms stored the wrapped one.
    /// </summary>
    private void ApplyPointerModifiers(ValueNode node, ScopedItem dtp, SymbolBinding binding)
    {
        if (node is ConditionalNode cgy)
        {
            var operand = dtp as ScopeNode2;
            if (operand == null)
                return;

            var lastDtp = operand.__nd5f260604f7d41bc459262c2();
            operand.tms(ApplyDecorators(cgy.ariq, lastDtp, binding));
            ApplyModifiers(cgy.arir, lastDtp, binding);
            return;
        }
    }

    /// <summary>
    /// Same walk for single-dimension array nodes paired with a RangeSet, using Slots as the
    /// modifiers and Next as the inner node.
    /// </summary>
    private void ApplyArrayModifiers(ValueNode node, ScopedItem dtp, SymbolBinding binding)
    {
        if (node is ChainNode cms)
        {
            var operand = dtp as RangeSet;
            if (operand == null)
                return;

            var lastDtp = operand.__nd5f260604f7d41bc459262c2();
            operand.tms(ApplyDecorators(cms.Slots, lastDtp, binding));
            ApplyModifiers(cms.Next, lastDtp, binding);
            return;
        }
    }

    /// <summary>
    /// Both walks are tried; each returns unless the node and the resolved type have the shapes it
    /// expects.
    /// </summary>
    private void ApplyModifiers(ValueNode node, ScopedItem dtp, SymbolBinding binding)
    {
        ApplyArrayModifiers(node, dtp, binding);
        ApplyPointerModifiers(node, dtp, binding);
    }

    /// <summary>
    /// IsVisible replaces the anchor with a fixed-name lookup. Corners modifiers then wrap the
    /// type, and IsClosed wraps the result in ReferenceNode2 with Edges modifiers outside that
    /// wrapper.
    /// </summary>
    private void BindParameter(SymbolEntry entry, MemberEntry args, SymbolBinding binding, ReentryFlag reentry)
    {
        ScopedItem dtp;

        if (args.IsVisible)
        {
            dtp = ResolveByName(StringTable4.airm(-661685362));
        }
        else
        {
            dtp = ResolveAttributeValue(args.Anchor, binding, reentry);
        }

        ApplyModifiers(args.Anchor, dtp, binding);
        dtp = ApplyDecorators(args.Corners, dtp, binding);

        if (args.IsClosed)
        {
            dtp = new ReferenceNode2(dtp);
            dtp = ApplyDecorators(args.Edges, dtp, binding);
        }

        entry.SetOwner(dtp);
    }

    /// <summary>
    /// Same steps as BindParameter for the return part, node.Parent, with an extra IsFilled case
    /// that uses a different fixed name; the result is wrapped in ftm.
    /// </summary>
    public ftm BindPropertyAccessor(NodeBase3 node, SymbolBinding binding, ReentryFlag reentry)
    {
        ShapeNode csy = node.Parent;
        ScopedItem dtp;
        if (csy.IsFilled)
        {
            dtp = ResolveByName(StringTable4.airm(-662259781));
        }
        else if (csy.IsVisible)
        {
            dtp = ResolveByName(StringTable4.airm(-661685362));
        }
        else
        {
            dtp = ResolveAttributeValue(csy.Anchor, binding, reentry);
        }

        ApplyModifiers(csy.Anchor, dtp, binding);
        dtp = ApplyDecorators(node.Parent.Corners, dtp, binding);

        if (node.Parent.IsClosed)
        {
            dtp = new ReferenceNode2(dtp);
            dtp = ApplyDecorators(node.Parent.Edges, dtp, binding);
        }

        return new ftm(dtp);
    }

    /// <summary>
    /// The index is stored as given: LinkProperties passes 1-based numbers, while CreateProvider
    /// and function pointer signatures pass zero-based positions.
    /// </summary>
    public SymbolEntry CreateParameter(int parameterIndex, MemberEntry args, SymbolBinding binding, ReentryFlag reentry)
    {
        var result = new SymbolEntry((ScopedItem)null);
        result.SetCount(parameterIndex);
        BindParameter(result, args, binding, reentry);
        return result;
    }

    public SymbolEntry CreateEventParameter(string name, int flags, MemberFlags3 errId, MemberEntry args, SymbolBinding binding)
    {
        var result = new SymbolEntry(name, flags, errId, null);
        BindParameter(result, args, binding, null);
        return result;
    }

    /// <summary>
    /// Reads the blob at tjn from the blob heap and decodes it according to tjl.
    /// </summary>
    protected ReplicaSnapshot DecodeBlob(FieldMarshalRow row)
    {
        return ResolveAttributeReader(row.tjl, names.bkat().ayvf().ayzl(row.tjn));
    }

    /// <summary>
    /// The irx reader is created on first use and reused afterwards.
    /// </summary>
    public ReplicaSnapshot ResolveAttributeReader(drv kind, byte[] blob)
    {
        if (attributeReader == null)
            attributeReader = new irx(names, this);
        return attributeReader.axze(kind, blob);
    }

    /// <summary>
    /// Picks a wrapper by the runtime type of adnj and copies that descriptor's fields into it; any
    /// other adnj, including null, gives a plain ValueBinding over adni.
    /// </summary>
    protected ValueBinding DecodeCustomAttributeValue(ValueDescriptor descriptor, IHolder holder)
    {
        if (descriptor.adnj is ValueDescriptor.ArrayValueInfo)
        {
            var r = new hif(holder);
            var x = ((ValueDescriptor.ArrayValueInfo)descriptor.adnj);
            r.asgo(x.adnl);
            r.asgq(x.adno);
            r.asgo(x.adnm);
            r.asgp(x.adnn);
            return r;
        }

        if (descriptor.adnj is ValueDescriptor.ClassValueInfo)
        {
            var r = new iut(holder);
            var x = ((ValueDescriptor.ClassValueInfo)descriptor.adnj);
            // An empty adnp gives the default Guid; otherwise the Guid constructor reads the bytes
            // and throws ArgumentException unless there are exactly 16.
            r.aylg(x.adnp.Length == 0 ? default : new Guid(x.adnp));
            r.aylg(x.adnq);
            r.aylh(x.adnr);
            r.ayli(x.adns);
            return r;
        }

        if (descriptor.adnj is ValueDescriptor.ObjectValueInfo)
        {
            var r = new cqs(holder);
            var x = ((ValueDescriptor.ObjectValueInfo)descriptor.adnj);
            r.yva(x.adnv);
            r.yva(x.adnu);
            return r;
        }

        if (descriptor.adnj is ValueDescriptor.StringValueInfo)
        {
            var r = new hdg(holder);
            r.arnc(((ValueDescriptor.StringValueInfo)descriptor.adnj).adnk);
            return r;
        }

        if (descriptor.adnj is ValueDescriptor.NullValueInfo)
        {
            var r = new isf(holder);
            r.ayaf(((ValueDescriptor.NullValueInfo)descriptor.adnj).adnt);
            return r;
        }

        return new ValueBinding(descriptor.adni, holder);
    }

    /// <summary>
    /// Wraps the type in modifiers from last to first, so the first ends outermost: [A, B] over T
    /// yields A(B(T)). Entries with a zero offset are skipped; TypeDef and TypeSpec targets have
    /// their own lookups, and every other kind reads the table 1 array.
    /// </summary>
    public ScopedItem ApplyDecorators(Bucket[] modifiers, ScopedItem dtp, SymbolBinding binding)
    {
        if (modifiers == null || modifiers.Length == 0)
            return dtp;

        var ndtp = dtp;

        for (var i = modifiers.Length - 1; i >= 0; --i)
        {
            var u = modifiers[i];

            if (u.Secondary.GetOffset() != 0)
            {
                var d = default(ScopedItem);

                switch (u.Secondary.GetKind())
                {
                    default:
                        d = GetMethod(u.Secondary.GetOffset());
                        break;
                    case HandleKind.TypeDef:
                        d = GetType(u.Secondary.GetOffset());
                        break;
                    case HandleKind.TypeSpec:
                        // A null flag here means context dependence coming from a modifier type is
                        // not reported upward.
                        d = ResolveMemberRef(u.Secondary.GetOffset(), binding, null);
                        break;
                }

                // Tags other than the two modifier kinds leave the type unchanged.
                if (u.Primary == Bucket.TypeTagKind.OptionalModifier)
                {
                    ndtp = new StateSnapshot(ndtp, d);
                }
                else if (u.Primary == Bucket.TypeTagKind.RequiredModifier)
                {
                    ndtp = new ItemEntry(ndtp, d);
                }
            }
        }

        return ndtp;
    }

    /// <summary>
    /// Recursively turns a signature node into a type object, one branch per element kind;
    /// primitive kinds go to the archive's lookup by kind. Var and MVar read generic parameters
    /// from the binding and flag the result as context dependent.
    /// </summary>
    public ScopedItem ResolveAttributeValue(ValueNode node, SymbolBinding binding, ReentryFlag reentry)
    {
        ArgumentKind2 t = node.akmu;

        switch (t)
        {
            case ArgumentKind2.Class:
            {
                var leaf = node as TargetLeaf;
                return ResolveAttributeValue(leaf.Target, binding, reentry);
            }
            case ArgumentKind2.ValueType:
            {
                var target = node as TargetNode;
                var result = ResolveAttributeValue(target.Target, binding, reentry);
                result.__n8210bf37b381e021b455d45a(true);
                return result;
            }
            case ArgumentKind2.Array:
            {
                var list = node as ListNode;
                return new RangeSet(ResolveAttributeValue(list.Next, binding, reentry), list.Layout);
            }
            case ArgumentKind2.SzArray:
            {
                var chain = node as ChainNode;
                return new RangeSet(ResolveAttributeValue(chain.Next, binding, reentry));
            }
            case ArgumentKind2.Pointer:
            {
                var conditional = node as ConditionalNode;
                if (conditional.aris)
                    return new ScopeNode2(ResolveByName(StringTable4.airm(-662259781)));
                return new ScopeNode2(ResolveAttributeValue(conditional.arir, binding, reentry));
            }
            case ArgumentKind2.ByRef:
            {
                var slot = node as SlotNode;
                // A ByRef node that is not a SlotNode leaves the switch and yields null.
                if (slot == null)
                    break;
                return new ReferenceNode2(ResolveAttributeValue(slot.Next, binding, reentry));
            }
            case ArgumentKind2.FunctionPointer:
            {
                var ng = node as WrapperNode;
                var generic = new GenericInstanceSignature(ng.Inner.IsLeaf, ng.Inner.IsRoot, ng.Inner.Owner, BindPropertyAccessor(ng.Inner, binding, reentry));

                for (var i = 0; i < ng.Inner.Depth; i++)
                {
                    var parameter = ng.Inner.Children[i];
                    generic.__n552f2012037fde424d74e8c6().Add(CreateParameter(i, parameter, binding, reentry));
                }

                LinkDeclaringType(generic, ng.Inner);
                return generic;
            }
            case ArgumentKind2.Var:
            {
                var ss = node as IdRefRecord;
                // For adoc = 2 the target's collection is padded to 3 before entry 2 is read; an
                // IBindingList target supplies its arguments, any other its parameter list.
                binding.PadCollection(binding.Target(), ss.adoc + 1);
                if (reentry != null)
                    reentry.IsContextDependent = true;

                if (binding.Target() is IBindingList operand)
                    return operand.__n7a74e778d3e9aba3df85f3d5()[ss.adoc];
                else
                    return binding.Target().__n43adec0fd0cfcbd0da11172e()[ss.adoc];
            }
            case ArgumentKind2.MVar:
            {
                var ss = node as ErrorSignal;
                // Same as Var but against the binding's declaration, which CreateProvider sets to
                // a provider with its own parameters.
                binding.PadCollection(binding.Declaration(), ss.Code + 1);
                if (reentry != null)
                    reentry.IsContextDependent = true;

                if (binding.Declaration() is IArgumentList sg)
                    return sg.__n7a74e778d3e9aba3df85f3d5()[ss.Code];
                else
                    return binding.Declaration().__n43adec0fd0cfcbd0da11172e()[ss.Code];
            }
            case ArgumentKind2.GenericInstance:
            {
                var ptr = node as FlaggedNode2;
                var result = new IBindingList(ResolveAttributeValue(ptr.Target, binding, reentry));
                result.__n8210bf37b381e021b455d45a(ptr.IsActive);
                // Padding uses the generic owner of the new instance and the argument count,
                // before the arguments are resolved.
                binding.PadCollection(result.GetOwnerNode(), ptr.Segment.akmv);

                for (var i = 0; i < ptr.Segment.akmv; i++)
                {
                    var parameter = ptr.Segment.akmw[i];
                    result.__n7a74e778d3e9aba3df85f3d5().Add(ResolveFieldEntry(parameter, binding, reentry));
                }

                return result;
            }
            default:
                return source.bfte().ResolveByKind(t);
        }

        return null;
    }

    /// <summary>
    /// Resolves the entry's type node and wraps it in the entry's modifiers.
    /// </summary>
    private ScopedItem ResolveFieldEntry(FieldEntry entry, SymbolBinding binding, ReentryFlag reentry)
    {
        ScopedItem result = ResolveAttributeValue(entry.lzo, binding, reentry);
        result = ApplyDecorators(entry.lzn, result, binding);
        return result;
    }

    private static bool IsOdd(int value)
    {
        return (value & 1) == 1;
    }

    /// <summary>
    /// Class returns null without reading the blob; Boolean, I1 and U1 read the first byte; Object
    /// returns null; wider kinds go by host byte order.
    /// </summary>
    protected object DecodeFixedValue(uint blobIndex, ArgumentKind2 kind)
    {
        if (kind == ArgumentKind2.Class)
        {
            return null;
        }

        byte[] b = names.bkat().ayvf().ayzl(blobIndex);

        if (kind == ArgumentKind2.String)
        {
            // Strings decode as UTF-16 little-endian from an even-length prefix: a 7-byte blob
            // gives its first 6 bytes, 3 characters.
            var byteCount = b.Length;
            if (IsOdd(byteCount))
                byteCount--;

            return System.Text.Encoding.Unicode.GetString(b, 0, byteCount);
        }

        switch (kind)
        {
            case ArgumentKind2.Boolean:
                return BitConverter.ToBoolean(b, 0);
            case ArgumentKind2.I1:
                return (sbyte)b[0];
            case ArgumentKind2.U1:
                return b[0];

            case ArgumentKind2.Object:
                return null;
        }

        if (BitConverter.IsLittleEndian)
            return DecodeLittleEndian(kind, b);
        else
            return DecodeBigEndian(kind, b);
    }

    /// <summary>
    /// BitConverter reads in host order, which is little-endian on this path; I1 and U1 are handled
    /// by the caller, so reaching them here throws like any unknown kind.
    /// </summary>
    private static object DecodeLittleEndian(ArgumentKind2 kind, byte[] b)
    {
        switch (kind)
        {
            case ArgumentKind2.Char:
                return BitConverter.ToChar(b, 0);
            case ArgumentKind2.I2:
                return BitConverter.ToInt16(b, 0);
            case ArgumentKind2.I4:
                return BitConverter.ToInt32(b, 0);
            case ArgumentKind2.I8:
                return BitConverter.ToInt64(b, 0);
            case ArgumentKind2.U2:
                return BitConverter.ToUInt16(b, 0);
            case ArgumentKind2.U4:
                return BitConverter.ToUInt32(b, 0);
            case ArgumentKind2.U8:
                return BitConverter.ToUInt64(b, 0);
            case ArgumentKind2.R4:
                return BitConverter.ToSingle(b, 0);
            case ArgumentKind2.R8:
                return BitConverter.ToDouble(b, 0);

            case ArgumentKind2.I1:
            case ArgumentKind2.U1:
            default:
                throw new OwnershipException(StringTable4.airm(-661692551));
        }
    }

    private static object DecodeBigEndian(ArgumentKind2 kind, byte[] b)
    {
        // BinaryReader reads little-endian whatever the host order, so big-endian hosts decode the
        // same bytes the same way.
        System.IO.BinaryReader r = new System.IO.BinaryReader(new MemoryStream(b));

        switch (kind)
        {
            case ArgumentKind2.Char:
                return (char)r.ReadUInt16();
            case ArgumentKind2.I2:
                return r.ReadInt16();
            case ArgumentKind2.I4:
                return r.ReadInt32();
            case ArgumentKind2.I8:
                return r.ReadInt64();
            case ArgumentKind2.U2:
                return r.ReadUInt16();
            case ArgumentKind2.U4:
                return r.ReadUInt32();
            case ArgumentKind2.U8:
                return r.ReadUInt64();
            case ArgumentKind2.R4:
                return r.ReadSingle();
            case ArgumentKind2.R8:
                return r.ReadDouble();

            case ArgumentKind2.I1:
            case ArgumentKind2.U1:
            default:
                throw new OwnershipException(StringTable4.airm(-661692551));
        }
    }

    /// <summary>
    /// Chooses a byte count from the type's cached path: each of four groups of three names maps to
    /// 1, 2, 4 or 8, despite the variable's name. Any other type uses its owner node's identifier
    /// when that node is a SceneNode. The count's bytes at the address are copied into the
    /// definition.
    /// </summary>
    protected void LoadConstantBytes(MarkupElement def)
    {
        var callingConventionFlags = 0;
        var returnType = def.sxa();
        var typeName = returnType.GetCachedPath();

        if (typeName == StringTable4.airm(-662213617) ||
            typeName == StringTable4.airm(-662020780) ||
            typeName == StringTable4.airm(-662020618))
        {
            callingConventionFlags = 1;
        }
        else if (typeName == StringTable4.airm(-662020742) ||
                 typeName == StringTable4.airm(-662020639) ||
                 typeName == StringTable4.airm(-662020643))
        {
            callingConventionFlags = 2;
        }
        else if (typeName == StringTable4.airm(-662231675) ||
                 typeName == StringTable4.airm(-662231617) ||
                 typeName == StringTable4.airm(-662020663))
        {
            callingConventionFlags = 4;
        }
        else if (typeName == StringTable4.airm(-662231638) ||
                 typeName == StringTable4.airm(-662231485) ||
                 typeName == StringTable4.airm(-662020827))
        {
            callingConventionFlags = 8;
        }
        else
        {
            returnType = returnType.GetOwnerNode();

            if (returnType is SceneNode type)
                callingConventionFlags = (int)type.GetIdentifier();
        }

        if (callingConventionFlags > 0 && def.bepb() != Address2.aljs)
        {
            try
            {
                var bytes = new byte[callingConventionFlags];
                var segment = reader.GetImage().bkcc(def.bepb());
                if (segment != null)
                {
                    // The offset is the address minus the segment's base: address 0x2010 in a
                    // segment based at 0x2000 with a count of 4 copies offsets 0x10 to 0x13.
                    System.Buffer.BlockCopy(
                        segment.bgvu(),
                        (int)(uint)(def.bepb() - (uint)segment.yxf),
                        bytes, 0,
                        callingConventionFlags);
                }
                // When no segment contains the address, the zero-filled array of the chosen size
                // is still stored.
                def.mti(bytes);
            }
            catch
            {
                // Any failure while reading stores an empty array instead of throwing.
                def.mti(Array.Empty<byte>());
            }
        }
        else
        {
            def.mti(Array.Empty<byte>());
        }
    }

    /// <summary>
    /// Drops the table 1, table 27 and table 10 arrays; the other arrays are kept.
    /// </summary>
    internal void ClearCaches()
    {
        methods = null;
        memberRefs = null;
        typeRefs = null;
    }

    /// <summary>
    /// Passed down a resolution; it is set when a Var or MVar node is read, or when a sentinel slot
    /// is reused, and tells each lazy cache not to store the result.
    /// </summary>
    internal sealed class ReentryFlag
    {
        public bool IsContextDependent;
    }
}
