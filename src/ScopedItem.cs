/*
 * Represents a named item that is placed by an optional parent (ExtraInfo), a module and a text
 * sink, and that builds its path from its payload, its label and its parent's path. Most queries
 * about the item are answered by resolving it through the module's symbol table to a SceneNode and
 * then asking that node. Resolution follows chains of ResolvedSymbol entries and throws on a
 * cycle. Results are cached in fields (path, target, key, preserved flag, self and binding
 * sequences, per-item signatures), and the name, payload and parent setters invalidate the path
 * cache. Item relations such as equality, linking, reachability and descent all use one static
 * comparer built in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Talrono.FX;
using Talrono.FX.Linq;

internal partial class ScopedItem : NamedElement, IElement, IEmittable, ExportDescriptor, Element5, IActivatable, IDocumentItem, ArgumentItem, ExpressionNode, IAttributeSource
{
    /// <summary>
    /// Prefix placed before the label in the path, and also returned as the display name; null or
    /// empty means the path starts with the label alone.
    /// </summary>
    string m_Payload;
    /// <summary>
    /// Null means not known yet: ComputeFlag then reads the value from the resolved target and
    /// stores it here, so the lookup happens only once.
    /// </summary>
    private protected bool? m_IsPreserved;
    ArchiveSource m_Module;
    AttributeList ownedChildren;
    IGenericArgumentList linkedChildren;
    ITextSink rule;
    /// <summary>
    /// Cached default-format path, valid only while isDirty is false; CalcPayload stores it only
    /// for items without a parent.
    /// </summary>
    string m_CalcPayload;
    /// <summary>
    /// Set by the label, payload and parent setters so that CalcPayload rebuilds the cached path;
    /// cleared when a new path is cached.
    /// </summary>
    bool isDirty;
    internal ArgumentKind2 kind;
    /// <summary>
    /// Filled once by ResolveTarget; none of the setters here reset it, so renaming the item or
    /// changing its module or parent does not cause a second lookup.
    /// </summary>
    SceneNode resolvedTarget;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string cachedKey;
    /// <summary>
    /// Options shared by every IsBoundTo comparison; equalityComparer is built from the same
    /// options, so both judge items alike.
    /// </summary>
    internal static readonly ComparisonOptions2 defaultComparer;
    internal static readonly IEqualityComparer<ScopedItem> equalityComparer;
    IEnumerable<ScopedItem> memoizedSelf;
    /// <summary>
    /// Maps an item passed to CreateValueFor to its built MemberSignature3; a ConditionalWeakTable
    /// does not keep its keys alive, so entries go away with their items.
    /// </summary>
    ConditionalWeakTable<ScopedItem, object> valueCache;
    IEnumerable<ItemBinding> memoizedBindings;

    /// <summary>
    /// isDirty starts false, but m_CalcPayload is still null, so the first CalcPayload call
    /// computes the path anyway.
    /// </summary>
    protected ScopedItem(string payload, string name)
        : base(name)
    {
        m_Payload = payload;
        isDirty = false;
    }

    public ScopedItem(string payload, string name, ITextSink environment)
        : this(payload, name)
    {
        rule = environment;
    }

    /// <summary>
    /// Giving an explicit preserved value means ComputeFlag returns it directly and never has to
    /// resolve the target to learn it.
    /// </summary>
    public ScopedItem(string payload, string name, ITextSink environment, bool preserved)
        : this(payload, name, environment)
    {
        m_IsPreserved = preserved;
    }

    public ScopedItem(string payload, string name, ArchiveSource module, ITextSink environment)
        : this(payload, name)
    {
        m_Module = module;
        rule = environment;
    }

    /// <summary>
    /// Builds the comparison options once for the whole type: case is ignored, names are compared
    /// loosely, versions are ignored, and one group of three assemblies counts as equivalent. Both
    /// static comparers then depend on these settings.
    /// </summary>
    static ScopedItem()
    {
        var options = new ComparisonOptions2();
        options.SetIgnoreCase(true);
        options.SetNameComparer(NameComparer.Loose());
        options.SetIgnoreVersion(true);
        options.EquivalentAssemblies = new AssemblyInfo[][]
        {
            new AssemblyIdentity5[]
            {
                new AssemblyIdentity5(StringTable4.Get(-662451346)),
                new AssemblyIdentity5(StringTable4.Get(-662225758)),
                new AssemblyIdentity5(StringTable4.Get(-662238024))
            }
        };
        defaultComparer = options;
        equalityComparer = ItemComparers.CreateComparer(defaultComparer);
    }

    #region Name

    protected internal override string LabelCore() => base.LabelCore();

    /// <summary>
    /// A new label changes both the path and the key, so the path is marked dirty and the key cache
    /// is dropped.
    /// </summary>
    protected internal override void LabelCore(string value)
    {
        base.LabelCore(value);
        isDirty = true;
        cachedKey = null;
    }

    public string GetName() => GetDisplayName();

    public void SetName(string value)
    {
        SetDisplayName(value);
    }

    protected internal virtual string GetDisplayName() => m_Payload;

    /// <summary>
    /// The payload is part of the path, so changing it marks the cached path stale; the key depends
    /// only on the label and is left as it is.
    /// </summary>
    protected internal virtual void SetDisplayName(string value)
    {
        m_Payload = value;
        isDirty = true;
    }

    #endregion

    public override ScopedItem ExtraInfo
    {
        get => base.ExtraInfo;
        // A new parent changes the path's prefix, so the cached path must be rebuilt.
        set
        {
            base.ExtraInfo = value;
            isDirty = true;
        }
    }

    public bool GetFlag() => GetPreserved();

    public void SetFlag(bool value)
    {
        SetPreserved(value);
    }

    /// <summary>
    /// An unknown value reads as false here, unlike ComputeFlag, which resolves the target to find
    /// the real value.
    /// </summary>
    protected internal virtual bool GetPreserved() => m_IsPreserved.GetValueOrDefault();

    protected internal virtual void SetPreserved(bool value)
    {
        m_IsPreserved = value;
    }

    public virtual ArchiveSource GetModule() => m_Module;

    public virtual void SetModule(ArchiveSource value)
    {
        m_Module = value;
    }

    #region Parenting

    /// <summary>
    /// Created on first access; callers that only need to test for children should use HasChildren,
    /// which does not allocate.
    /// </summary>
    public AttributeList Children
    {
        get
        {
            if (ownedChildren == null)
                ownedChildren = new AttributeList(this);
            return ownedChildren;
        }
    }

    /// <summary>
    /// Reads the field directly, so an item whose list was never created reports false without
    /// creating an empty list.
    /// </summary>
    public bool HasChildren
    {
        get
        {
            var children = ownedChildren;
            return children != null && children.Count > 0;
        }
    }

    public IGenericArgumentList LinkedChildren
    {
        get
        {
            if (linkedChildren == null)
                linkedChildren = new IGenericArgumentList(this);
            return linkedChildren;
        }
    }

    public bool HasLinkedChildren
    {
        get
        {
            var links = linkedChildren;
            return links != null && links.Count > 0;
        }
    }

    /// <summary>
    /// Returns zero without creating the linked list when none exists yet.
    /// </summary>
    public int CountLinks()
    {
        var links = linkedChildren;
        return links != null ? links.Count : 0;
    }

    #endregion

    /// <summary>
    /// A nested item takes its rule from the top of its parent chain, since each parent defers
    /// upward in turn; only a parentless item uses its own rule field.
    /// </summary>
    public virtual ITextSink GetRule() => ExtraInfo != null ? ExtraInfo.GetRule() : rule;

    public bool HasParent() => ExtraInfo != null;

    #region Path

    public string GetPath() => GetCachedPath();

    protected internal string GetCachedPath() => CalcPayload(null);

    /// <summary>
    /// The cache applies only to the default format (null or the one string treated the same way).
    /// The result is stored only for a parentless item, because a nested path contains the parent's
    /// path, and a change there would not mark this item dirty. So nested paths are rebuilt on
    /// every call. Any other format is always computed and never cached.
    /// </summary>
    protected internal virtual string CalcPayload(string programFormat)
    {
        bool isPredef = programFormat == null || programFormat == StringTable4.Get(-662487958);

        if (isPredef && m_CalcPayload != null && !isDirty)
            return m_CalcPayload;

        string result = CalcPayloadImpl(programFormat);

        if (isPredef && !HasParent())
        {
            m_CalcPayload = result;
            isDirty = false;
        }

        return result;
    }

    /// <summary>
    /// With a parent, the result is the parent's path in the same format, then a separator, then
    /// the qualified name. Without a parent, it is the label alone when the payload is empty; for
    /// example, payload "A" and label "B" give "A", then the other separator, then "B".
    /// </summary>
    string CalcPayloadImpl(string programFormat)
    {
        if (HasParent())
            return ExtraInfo.CalcPayload(programFormat) + StringTable4.Get(-662219218) + GetQualifiedName();
        else if (string.IsNullOrEmpty(m_Payload))
            return LabelCore();
        else
            return m_Payload + StringTable4.Get(-662455331) + LabelCore();
    }

    /// <summary>
    /// Same rule as the parentless branch of CalcPayloadImpl: payload, separator and label, or the
    /// label alone when there is no payload.
    /// </summary>
    string GetQualifiedName()
    {
        if (string.IsNullOrEmpty(m_Payload))
            return LabelCore();
        return m_Payload + StringTable4.Get(-662455331) + LabelCore();
    }

    #endregion

    /// <summary>
    /// Returns null when there is no module; otherwise the module's symbol table looks up this
    /// item. ResolveChain turns a null result into an exception.
    /// </summary>
    public virtual SceneNode GetTarget()
    {
        ArchiveSource module = GetModule();
        if (module == null)
            return null;
        return module.GetSymbolTable().Find(this);
    }

    public virtual ScopedItem GetOwnerNode() => this;

    internal void SetRule(ITextSink value)
    {
        rule = value;
    }

    public override void Visit(IVisitor2 visitor)
    {
        visitor.VisitScopedItem(this);
    }

    protected override string FormatCore(string programFormat) => CalcPayload(programFormat);

    public bool IsBoundItem() => this is ChainLink;

    public virtual ScopedItem GetSelf() => this;

    public Element5 GetRoot() => this;

    #region Resolution

    /// <summary>
    /// Resolves only on the first call; if ResolveChain throws, nothing is stored and the next call
    /// tries again.
    /// </summary>
    private protected SceneNode ResolveTarget()
    {
        var target = resolvedTarget;
        if (target == null)
        {
            target = ResolveChain();
            resolvedTarget = target;
        }
        return target;
    }

    /// <summary>
    /// Copies the display name, label, module and rule, and clones the parent chain recursively.
    /// Children, links and the preserved flag are not copied. The clone serves as a fresh lookup
    /// key for the symbol table.
    /// </summary>
    ScopedItem CloneShallow()
    {
        var clone = new ScopedItem(GetDisplayName(), LabelCore(), GetModule(), GetRule());
        if (ExtraInfo != null)
            clone.ExtraInfo = ExtraInfo.CloneShallow();
        return clone;
    }

    /// <summary>
    /// A target that is a ResolvedSymbol is looked up again by a shallow clone until something else
    /// is found, and that result is returned. For example, item to S1 to S2 to T returns T, while
    /// S1 to S2 to S1 throws when S1 is seen a second time. Any failed lookup also throws.
    /// </summary>
    SceneNode ResolveChain()
    {
        SceneNode target = GetTarget();
        if (target == null)
            throw new InvalidValueException(string.Format(StringTable4.Get(-661695005), GetRoot().FullName));

        var symbol = target as ResolvedSymbol;
        if (symbol != null)
        {
            var visited = new HashSet<SceneNode>() { symbol };
            SceneNode next;
            while (true)
            {
                ScopedItem copy = symbol.CloneShallow();
                next = GetModule().GetSymbolTable().Find(copy) ?? throw new InvalidValueException(string.Format(StringTable4.Get(-661695098), GetRoot().FullName));
                symbol = next as ResolvedSymbol;
                if (symbol != null)
                {
                    if (visited.Add(symbol))
                        continue;
                    throw new InvalidValueException(string.Format(StringTable4.Get(-661694879), GetRoot().FullName));
                }
                break;
            }
            target = next;
        }
        return target;
    }

    /// <summary>
    /// The cheap type checks run first, and the provider classification only afterwards.
    /// ComputeFlag runs last because it may resolve the target.
    /// </summary>
    bool IsTargetSupported()
    {
        if (this is FlaggedNode)
            return false;
        if (this is ChainLink && !(this is IBindingList) && !(this is NamedReference))
            return false;
        if (((ProviderBase)GetModule().GetItemProvider()).Classify(this) != LookupResult.Resolved)
            return false;
        if (!ComputeFlag())
            return false;
        return true;
    }

    /// <summary>
    /// A FlaggedNode answers from IsHidden. A bare ChainLink (one that is neither a binding list
    /// nor a named reference) is false. Otherwise the preserved value is used, filled in from the
    /// resolved target and stored the first time it is missing.
    /// </summary>
    bool ComputeFlag()
    {
        var flagged = this as FlaggedNode;
        if (flagged != null)
            return flagged.IsHidden();

        if (this is ChainLink && !(this is IBindingList) && !(this is NamedReference))
            return false;

        bool value = m_IsPreserved.GetValueOrDefault();
        if (!m_IsPreserved.HasValue)
        {
            value = ((ScopedItem)ResolveTarget()).GetPreserved();
            m_IsPreserved = value;
            return value;
        }
        return value;
    }

    #endregion

    #region Element5

    string Element5.FullName => Resolver.Format(this, false, true, false);

    /// <summary>
    /// Walks up through the parents until it finds a non-empty display name, and returns null when
    /// no item in the chain has one.
    /// </summary>
    string Element5.DisplayPayload
    {
        get
        {
            string payload = Empty.Nullify(GetDisplayName());
            if (payload == null)
            {
                var parent = ExtraInfo;
                if (parent == null)
                    return null;
                payload = ((Element5)parent).DisplayPayload;
            }
            return payload;
        }
    }

    string Element5.FormatQualified() => Resolver.Format(this, true, true, false);

    string Element5.ToString() => Resolver.Format(this, false, true, true);

    Element5 Element5.GetResolvedParent() => ResolveTarget().GetParent();

    bool Element5.IsResolvedKindMatch()
    {
        if (!IsTargetSupported())
            return false;
        return ResolveTarget().IsParentKindMatch();
    }

    bool Element5.GetComputedFlag() => ComputeFlag();

    bool Element5.IsRangeSet() => this is RangeSet;

    /// <summary>
    /// Returns null unless the item supports a target and the resolved node passes its parent-kind
    /// check; only then is the node's first target returned.
    /// </summary>
    Element5 Element5.GetFirstTarget()
    {
        if (!IsTargetSupported())
            return null;
        SceneNode target = ResolveTarget();
        if (!target.IsParentKindMatch())
            return null;
        return target.FindFirstTarget();
    }

    Element5 Element5.GetChainTarget()
    {
        var link = this as ChainLink;
        if (link != null)
            return link.GetUnderlying();
        return null;
    }

    int Element5.GetRangeCount()
    {
        var ranges = this as RangeSet;
        if (ranges != null)
            return ranges.GetRangeCount();
        return 0;
    }

    Element5 Element5.CreateRange() => new RangeSet(this);

    Element5 Element5.CreateRange(int count) => new RangeSet(this, count);

    bool Element5.IsBindingList() => this is IBindingList;

    bool Element5.IsFlaggedNode() => this is FlaggedNode;

    Element5 Element5.Unwrap()
    {
        var list = this as IBindingList;
        if (list != null)
            return list.GetUnderlying();
        return this;
    }

    bool Element5.IsPairSource() => this is IPairSource;

    bool Element5.IsReferenceNode() => this is ReferenceNode2;

    bool Element5.IsScopeNode() => this is ScopeNode2;

    bool Element5.IsGenericInstance() => this is GenericInstanceSignature;

    AssemblyDescriptor Element5.GetAssembly()
    {
        ArchiveSource module = GetModule();
        if (module == null)
            return null;
        return module.GetAssembly();
    }

    /// <summary>
    /// A binding list always reports arguments; other items report them only when their linked list
    /// exists and is not empty.
    /// </summary>
    bool Element5.HasArguments()
    {
        if (this is IBindingList)
            return true;
        return HasLinkedChildren;
    }

    /// <summary>
    /// Only a FlaggedNode has a position; any other item throws instead of returning a default
    /// value.
    /// </summary>
    int Element5.GetPosition()
    {
        var flagged = this as FlaggedNode;
        if (flagged != null)
            return flagged.GetPosition();
        throw new InvalidOperationException(StringTable4.Get(-661694926));
    }

    /// <summary>
    /// Type arguments of a binding list take priority over linked children; with neither, a shared
    /// empty array is returned.
    /// </summary>
    Element5[] Element5.GetArguments()
    {
        var list = this as IBindingList;
        if (list != null && list.HasTypeArguments())
            return list.GetTypeArguments().ToArray<ScopedItem>();
        if (HasLinkedChildren)
            return LinkedChildren.ToArray<FlaggedNode>();
        return Array.Empty<Element5>();
    }

    bool Element5.IsInterface() => ResolveTarget().IsBit5Set();

    bool Element5.IsNested() => HasParent();

    bool Element5.IsSerializable() => ResolveTarget().IsBit13Set();

    bool Element5.IsImport() => ResolveTarget().IsBit12Set();

    IEnumerable<Element5> Element5.GetInheritedItems() => GetMemoizedSelf();

    bool Element5.IsLinkedTo(Element5 other) => IsLinkedTo((ScopedItem)other, false);

    bool Element5.IsDescendantOf(Element5 other) => IsDescendantOf((ScopedItem)other);

    MemberSignature3 Element5.GetSignature(Element5 other) => CreateValueFor((ScopedItem)other);

    bool Element5.IsReachableFrom(Element5 other) => IsReachableFrom((ScopedItem)other);

    #endregion

    #region Members

    IEnumerable<Element5> Element5.EnumerateDirectives(BindingOptions2 options) => EnumerateDirectives(options);

    /// <summary>
    /// By default each member enumerator forwards to the resolved target's own enumerator, so
    /// subclasses that hold members directly override these methods.
    /// </summary>
    protected virtual IEnumerable<Element5> EnumerateDirectives(BindingOptions2 options)
    {
        return ((ScopedItem)ResolveTarget()).EnumerateDirectives(options);
    }

    IEnumerable<Candidate> Element5.EnumerateCandidates(BindingOptions2 options) => EnumerateCandidates(options);

    protected virtual IEnumerable<Candidate> EnumerateCandidates(BindingOptions2 options)
    {
        return ((ScopedItem)ResolveTarget()).EnumerateCandidates(options);
    }

    IEnumerable<ConstructorDescriptor> Element5.EnumerateConstructors(BindingOptions2 options) => EnumerateConstructors(options);

    protected virtual IEnumerable<ConstructorDescriptor> EnumerateConstructors(BindingOptions2 options)
    {
        return ((ScopedItem)ResolveTarget()).EnumerateConstructors(options);
    }

    IEnumerable<FieldDescriptor> Element5.EnumerateFields(BindingOptions2 options) => EnumerateFields(options);

    protected virtual IEnumerable<FieldDescriptor> EnumerateFields(BindingOptions2 options)
    {
        return ((ScopedItem)ResolveTarget()).EnumerateFields(options);
    }

    IEnumerable<MirrorProperty> Element5.EnumerateProperties(BindingOptions2 options) => EnumerateProperties(options);

    protected virtual IEnumerable<MirrorProperty> EnumerateProperties(BindingOptions2 options)
    {
        return ((ScopedItem)ResolveTarget()).EnumerateProperties(options);
    }

    IEnumerable<EventDescriptor> Element5.EnumerateEvents(BindingOptions2 options) => EnumerateEvents(options);

    protected virtual IEnumerable<EventDescriptor> EnumerateEvents(BindingOptions2 options)
    {
        return ((ScopedItem)ResolveTarget()).EnumerateEvents(options);
    }

    /// <summary>
    /// Each of the six enumerators is called right away, which resolves the target now, but the
    /// joined sequence is enumerated lazily. The order is directives, candidates, constructors,
    /// fields, properties, then events.
    /// </summary>
    IEnumerable<ExpressionNode> Element5.EnumerateMembers(BindingOptions2 options)
    {
        IEnumerable<ExpressionNode> members = ((IEnumerable<ExpressionNode>)EnumerateDirectives(options)).AsEnumerable();
        return members
            .Concat((IEnumerable<ExpressionNode>)EnumerateCandidates(options))
            .Concat((IEnumerable<ExpressionNode>)EnumerateConstructors(options))
            .Concat((IEnumerable<ExpressionNode>)EnumerateFields(options))
            .Concat((IEnumerable<ExpressionNode>)EnumerateProperties(options))
            .Concat((IEnumerable<ExpressionNode>)EnumerateEvents(options));
    }

    #endregion

    #region Other interfaces

    bool ArgumentItem.IsKindOne() => ResolveTarget().IsKindOne();

    string IDocumentItem.GetKey() => GetCachedKey();

    /// <summary>
    /// Computed from the label once and reused until LabelCore(string) clears it.
    /// </summary>
    protected virtual string GetCachedKey()
    {
        var key = cachedKey;
        if (key == null)
        {
            key = TextUtil.Normalize(LabelCore());
            cachedKey = key;
        }
        return key;
    }

    /// <summary>
    /// For a FlaggedNode, its own parent is preferred when that parent is a ScopedItem; in every
    /// other case the container is ExtraInfo, which may be null.
    /// </summary>
    Element5 ExpressionNode.GetContainer()
    {
        var flagged = this as FlaggedNode;
        if (flagged != null)
        {
            var parent = flagged.GetParent() as ScopedItem;
            if (parent != null)
                return parent;
        }
        return ExtraInfo;
    }

    /// <summary>
    /// Maps the target's visibility bits to node flags, for example NestedFamily gives Nested plus
    /// Protected; any value not listed throws. Abstract, sealed, special-name and serializable
    /// flags are then added from the target's other bits.
    /// </summary>
    NodeFlags2 ExpressionNode.GetNodeFlags()
    {
        SceneNode target = ResolveTarget();
        EntryFlags3 visibility = target.GetFlags() & EntryFlags3.VisibilityMask;
        NodeFlags2 flags;
        switch (visibility)
        {
            case EntryFlags3.NotPublic:
                flags = NodeFlags2.Internal;
                break;
            case EntryFlags3.Public:
                flags = NodeFlags2.Public;
                break;
            case EntryFlags3.NestedPublic:
                flags = NodeFlags2.Nested | NodeFlags2.Public;
                break;
            case EntryFlags3.NestedPrivate:
                flags = NodeFlags2.Nested;
                break;
            case EntryFlags3.NestedFamily:
                flags = NodeFlags2.Nested | NodeFlags2.Protected;
                break;
            case EntryFlags3.NestedAssembly:
                flags = NodeFlags2.Nested | NodeFlags2.Internal;
                break;
            case EntryFlags3.NestedFamANDAssem:
                flags = NodeFlags2.Nested | NodeFlags2.PrivateProtected;
                break;
            case EntryFlags3.NestedFamORAssem:
                flags = NodeFlags2.Nested | NodeFlags2.ProtectedInternal;
                break;
            default:
                throw new InvalidOperationException();
        }

        if (target.IsBit7Set())
            flags |= NodeFlags2.Abstract;
        if (target.IsBit8Set())
            flags |= NodeFlags2.Sealed;
        if (target.GetBaseNode())
            flags |= NodeFlags2.SpecialName;
        if (target.IsBit13Set())
            flags |= NodeFlags2.Serializable;
        return flags;
    }

    /// <summary>
    /// True exactly when both bits that give Abstract and Sealed in GetNodeFlags are set on the
    /// target.
    /// </summary>
    bool ExpressionNode.IsStatic()
    {
        SceneNode target = ResolveTarget();
        return target.IsBit7Set() && target.IsBit8Set();
    }

    /// <summary>
    /// Reads the attributes from the resolved target, not from this item, and returns an empty
    /// array rather than creating the target's list.
    /// </summary>
    IReadOnlyList<AttributeDescriptor> IAttributeSource.GetAttributes()
    {
        SceneNode target = ResolveTarget();
        if (!((ScopedItem)target).HasChildren)
            return Array.Empty<AttributeDescriptor>();
        return ((ScopedItem)target).Children;
    }

    #endregion

    #region Relations

    internal bool IsBoundTo(ScopedItem other)
    {
        return ItemComparison.AreEqual(this, other, defaultComparer);
    }

    /// <summary>
    /// Rules in order: a null other throws; an other with no module or provider gives false; an
    /// item equal to other gives false; an other equal to the provider's home item gives true.
    /// After that, the bases of this item are searched. A terminal other turns inherit off, and
    /// with inherit on each base's owner node is compared.
    /// </summary>
    internal bool IsLinkedTo(ScopedItem other, bool inherit)
    {
        if (other == null)
            throw new ArgumentNullException(StringTable4.Get(-661694763));

        ItemProvider provider = other.GetModule()?.GetItemProvider();
        if (provider == null)
            return false;
        if (IsBoundTo(other))
            return false;
        if (other.IsBoundTo(provider.GetHome()))
            return true;

        if (inherit)
            inherit = !NodeSequences.IsTerminal(other);

        foreach (ScopedItem item in HierarchyWalker.EnumerateBases(GetRoot()))
        {
            if ((inherit ? item.GetOwnerNode() : item).IsBoundTo(other))
                return true;
        }
        return false;
    }

    /// <summary>
    /// An interface other is found by searching this item's memoized self sequence for an equal
    /// item; any other kind falls back to IsLinkedTo with inheritance.
    /// </summary>
    internal virtual bool IsReachableFrom(ScopedItem other)
    {
        if (other == null)
            throw new ArgumentNullException(StringTable4.Get(-661694750));

        if (other.GetRoot().IsInterface())
        {
            foreach (ScopedItem item in GetMemoizedSelf())
            {
                if (item.IsBoundTo(other))
                    return true;
            }
            return false;
        }
        return IsLinkedTo(other, true);
    }

    internal virtual bool IsDescendantOf(ScopedItem other)
    {
        return IsDescendant(this, other);
    }

    /// <summary>
    /// True when the two items are equal, when other links to item, when item descends from any
    /// item in other's self sequence, or when item descends from any child entry of a FlaggedNode
    /// other. Each step recurses, so the search covers the whole structure; a null other is false.
    /// </summary>
    internal static bool IsDescendant(ScopedItem item, ScopedItem other)
    {
        if (other == null)
            return false;
        if (item.IsBoundTo(other))
            return true;
        if (other.IsLinkedTo(item, false))
            return true;

        foreach (ScopedItem ancestor in other.GetMemoizedSelf())
        {
            if (item.IsDescendantOf(ancestor))
                return true;
        }

        var flagged = other as FlaggedNode;
        if (flagged != null && flagged.HasChildEntries())
        {
            foreach (TypeRecord2 entry in flagged.EnsureChildEntries())
            {
                if (IsDescendant(item, entry.GetItem()))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Built lazily and memoized, so the sequence is produced once and shared by later callers.
    /// </summary>
    internal IEnumerable<ScopedItem> GetMemoizedSelf()
    {
        if (memoizedSelf == null)
            memoizedSelf = CreateSelfSequence(this).Memoize(true);
        return memoizedSelf;
    }

    #endregion

    #region Bindings

    /// <summary>
    /// This item must not be an interface and other must be one. A cached result is returned before
    /// the descent check, so that check runs only for a pair not seen before. The cache is created
    /// in a thread-safe way, and GetValue builds each signature through CreateBindingValue.
    /// </summary>
    internal MemberSignature3 CreateValueFor(ScopedItem other)
    {
        if (other == null)
            throw new ArgumentNullException(StringTable4.Get(-661694721));
        if (GetRoot().IsInterface())
            throw new InvalidOperationException(StringTable4.Get(-661694732));
        if (!other.GetRoot().IsInterface())
            throw new ArgumentException(string.Format(StringTable4.Get(-661694794), other));

        var cache = valueCache;
        if (cache != null)
        {
            if (cache.TryGetValue(other, out object value))
                return (MemberSignature3)value;
        }

        if (!other.IsDescendantOf(this))
            throw new ArgumentException(StringTable4.Get(-661715313));

        if (cache == null)
            cache = LazyInitializer.EnsureInitialized(ref valueCache);
        return (MemberSignature3)cache.GetValue(other, CreateBindingValue);
    }

    /// <summary>
    /// Each required binding of other is matched with the first available binding of this item. A
    /// match is one whose symbol has an attribute that matches the provider, or whose symbol is of
    /// kind six with an ordinal-equal label and a compatible provider. With no match, the required
    /// binding itself is used, unless its symbol has the 1024 flag, in which case this throws. The
    /// candidates array lines up index by index with required.
    /// </summary>
    MemberSignature3 BuildBinding(ScopedItem other)
    {
        List<ItemBinding> required = other.GetBindings().Where(IsRequiredBinding).ToList();
        Candidate[] candidates = Array.Empty<Candidate>();
        if (required.Count > 0)
        {
            candidates = new Candidate[required.Count];
            IEnumerable<ItemBinding> available = CreateBindingEnumerable().Where(IsAvailableBinding).Memoize();
            for (int i = 0; i < required.Count; i++)
            {
                ItemBinding binding = required[i];
                // A default ItemBinding has a null Provider, and that null is how the search below
                // marks that no match was found.
                ItemBinding match = default;
                foreach (ItemBinding candidate in available)
                {
                    SymbolNode3 symbol = candidate.Symbol;
                    if (symbol.HasChildren())
                    {
                        if (symbol.GetChildren().Any(attribute => MatchesProvider(binding, attribute)))
                        {
                            match = candidate;
                            break;
                        }
                    }
                    if (symbol.IsKindSix())
                    {
                        AttributeProvider provider = candidate.Provider;
                        if (string.CompareOrdinal(provider.LabelCore(), binding.Provider.LabelCore()) == 0 && binding.Provider.IsCompatibleWith(provider))
                        {
                            match = candidate;
                            break;
                        }
                    }
                }

                if (match.Provider == null)
                {
                    if (binding.Symbol.HasFlag1024())
                        throw new Exception(string.Format(StringTable4.Get(-661715308), this, binding.Provider, other));
                    match = binding;
                }
                candidates[i] = (Candidate)match.Provider.CreateCandidate();
            }
        }

        return new MemberSignature3
        {
            PrimaryType = this,
            SecondaryType = other,
            Attributes = candidates,
            Overloads = required.Select(SelectCandidate).ToArray()
        };
    }

    /// <summary>
    /// Memoized like GetMemoizedSelf, so the bindings are enumerated once and shared by every
    /// BuildBinding call that uses this item as its other.
    /// </summary>
    internal IEnumerable<ItemBinding> GetBindings()
    {
        if (memoizedBindings == null)
            memoizedBindings = CreateBindings(this).Memoize(true);
        return memoizedBindings;
    }

    static IEnumerable<ItemBinding> CreateBindings(ScopedItem item)
    {
        return EnumerateBindingsCore(item);
    }

    object CreateBindingValue(ScopedItem other)
    {
        return BuildBinding(other);
    }

    #endregion

    /// <summary>
    /// Pairs a symbol with its attribute provider; the default value, with a null Provider, is used
    /// as the no-match marker in BuildBinding.
    /// </summary>
    internal readonly struct ItemBinding
    {
        public readonly SymbolNode3 Symbol;
        public readonly AttributeProvider Provider;

        public ItemBinding(SymbolNode3 symbol, AttributeProvider provider)
        {
            Symbol = symbol;
            Provider = provider;
        }
    }
}
