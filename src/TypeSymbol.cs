/*
 * Models a named type node: its own name plus a namespace part, an optional parent for nesting,
 * lazily created child and attribute collections, and a scope through which it resolves to a
 * design node. Most ChainNode and IDescriptor queries first resolve through GetResolved(), which
 * follows cnt links to a final node and caches it, then forward to that node. Full names are built
 * by walking up the parent chain and are cached only on top-level nodes; setting the name or the
 * parent marks that cache dirty. Type relations (equivalence, derivation, containment,
 * compatibility) are compared under the shared DefaultOptions, and interface bindings are built
 * once per interface and cached.
 */
#nullable enable

using Talrono.FX;
using Talrono.FX.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

internal partial class TypeSymbol
    : SiblingNode,
    ModelObject, IConfigurable, Container, ChainNode, IHasMetadata, IGenericTarget, Attribute2, IDescriptor, IMembered
{
    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="TypeSymbol" /> class.
    /// </summary>
    /// <param name="ns">The namespace of the element.</param>
    /// <param name="name">The name of the element.</param>
    protected TypeSymbol(string? ns, string name)
        : base(name)
    {
        // The namespace argument is kept in the field called name; the simple name goes to the
        // base class. Clearing isDirty is harmless here because cachedFullName is still null, so
        // the first ResolveName call builds the name anyway.
        this.name = ns;
        isDirty = false;
    }

    public TypeSymbol(string? ns, string name, ILabeled target)
        : this(ns, name)
    {
        this.target = target;
    }

    public TypeSymbol(string? ns, string name, ILabeled target, bool flag)
        : this(ns, name, target)
    {
        // An explicit flag stored here takes priority later, because ComputeFlag only fills
        // flagOverride when it is still null.
        flagOverride = flag;
    }

    public TypeSymbol(string? ns, string name, AssemblyInfo element, ILabeled target)
        : this(ns, name)
    {
        scope = element;
        this.target = target;
    }

    static TypeSymbol()
    {
        // DefaultOptions must be assigned before Comparer is built from it. IsEquivalentTo
        // compares under the same options, so Comparer and equivalence use one rule set.
        var options = new RuleSet();
        options.eyf(true);
        options.eyf(IEquivalence.dyo());
        options.eyg(true);
        options.wjw = new ItemIdentity[][]
        {
            new AssemblyIdentity2[]
            {
                new AssemblyIdentity2(StringTable2.pzc(1680906652)),
                new AssemblyIdentity2(StringTable2.pzc(1680907891)),
                new AssemblyIdentity2(StringTable2.pzc(1680907886))
            }
        };
        DefaultOptions = options;
        Comparer = Comparers.ofl(DefaultOptions);
    }

    #endregion

    #region Fields

    /// <summary>
    /// The namespace of the element.
    /// </summary>
    private string? name;

    /// <summary>
    /// Null means no flag has been set or computed yet. GetIsVisible reads null as false, while
    /// ComputeFlag fills it from the resolved node the first time.
    /// </summary>
    private protected bool? flagOverride;

    private AssemblyInfo? scope;

    /// <summary>
    /// Created on first access to Children; HasChildren checks it without creating it.
    /// </summary>
    private ItemCollection3? children;

    private bzy? attributes;

    private ILabeled? target;

    /// <summary>
    /// Holds the full name for the null or default separator, written only for nodes without a
    /// parent and trusted only while isDirty is false.
    /// </summary>
    private string? cachedFullName;

    /// <summary>
    /// <see langword="true"/> if the cached full name is dirty.
    /// </summary>
    private bool isDirty;

    internal ConstantType context;

    /// <summary>
    /// Filled once by GetResolved and not cleared by any setter in this class.
    /// </summary>
    private DesignNode? resolvedTarget;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string? cachedSimpleName;

    internal static readonly RuleSet DefaultOptions;

    internal static readonly IEqualityComparer<TypeSymbol> Comparer;

    private IEnumerable<TypeSymbol>? memoizedNodes;

    /// <summary>
    /// Maps each interface to its binding; created on demand by GetBinding.
    /// </summary>
    private ConditionalWeakTable<TypeSymbol, object>? valueCache;

    /// <summary>
    /// Holds the lazy, memoized sequence of member pairs used by BuildBinding.
    /// </summary>
    private IEnumerable<MemberPair>? memoizedEntries;

    #endregion

    #region Element Name

    /// <summary>
    /// Gets or sets the name of the element.
    /// </summary>
    protected internal override string Name
    {
        get => base.Name;
        set
        {
            // Both caches depend on the name: the full name through isDirty, and the simple name
            // is rebuilt from Name the next time GetSimpleName is called.
            base.Name = value;

            isDirty = true;
            cachedSimpleName = null;
        }
    }

    public string? GetName()
    {
        return GetDisplayName();
    }

    public void SetName2(string? value)
    {
        SetDisplayName(value);
    }

    protected internal virtual string? GetDisplayName()
    {
        return name;
    }

    protected internal virtual void SetDisplayName(string? value)
    {
        name = value;
        // The namespace part is part of the full name, so the full-name cache must be rebuilt.
        isDirty = true;
    }

    #endregion

    #region Parent

    /// <summary>
    /// Gets or sets the parent of this element.
    /// </summary>
    public override TypeSymbol? wsn
    {
        get => base.wsn;
        set
        {
            // A new parent changes the prefix of the full name, so the cache is marked dirty.
            base.wsn = value;
            isDirty = true;
        }
    }

    #endregion

    #region Flag

    public bool GetFlag()
    {
        return GetIsVisible();
    }

    public void SetFlag(bool value)
    {
        IsVisible(value);
    }

    protected internal virtual bool GetIsVisible()
    {
        // An unset flag reads as false here; it does not resolve the node the way ComputeFlag
        // does.
        return flagOverride.GetValueOrDefault();
    }

    protected internal virtual void IsVisible(bool value)
    {
        flagOverride = value;
    }

    #endregion

    #region Association

    /// <summary>
    /// Gets the underlying element.
    /// </summary>
    public virtual AssemblyInfo? GetScope()
    {
        return scope;
    }

    /// <summary>
    /// Sets the underlying element.
    /// </summary>
    public virtual void SetScope(AssemblyInfo? value)
    {
        scope = value;
    }

    #endregion

    #region Children

    public ItemCollection3 Children
    {
        get
        {
            // The collection is created on first access and receives this node as its owner.
            return children ??= new ItemCollection3(this);
        }
    }

    public bool HasChildren => children?.Count > 0;

    #endregion

    #region Content

    public bzy Attributes
    {
        get
        {
            return attributes ??= new bzy(this);
        }
    }

    public bool HasAttributes => attributes?.Count > 0;

    public int AttributeCount()
    {
        // Returns 0 without allocating the collection when no attribute was ever added.
        return attributes?.Count ?? 0;
    }

    #endregion

    #region Target

    public virtual ILabeled? GetTarget()
    {
        // Nested nodes always report the target of the outermost parent; for B nested in A,
        // B.GetTarget() returns A's target and ignores B's own field.
        if (wsn != null)
            return wsn.GetTarget();
        return target;
    }

    /// <summary>
    /// Gets a value indicating whether this element is a sub-element.
    /// </summary>
    public bool HasParent()
    {
        return wsn != null;
    }

    #endregion

    #region Expanded Name

    public string? GetFullName()
    {
        return GetFullNameValue();
    }

    protected internal string? GetFullNameValue()
    {
        return ResolveName(null);
    }

    protected internal virtual string? ResolveName(string? separator)
    {
        // Only the null separator and one fixed default separator may use cachedFullName; any
        // other separator builds a fresh string.
        bool useDirtyCache = separator == null || separator == StringTable2.pzc(1680962539);
        if (useDirtyCache && cachedFullName is not null && !isDirty)
            return cachedFullName;

        var value = BuildFullName(separator);

        // Only top-level nodes store their name. A nested node rebuilds its name on each call and
        // reuses whatever its parents have cached.
        if (useDirtyCache && !HasParent())
        {
            cachedFullName = value;
            isDirty = false;
        }

        return value;
    }

    private string? BuildFullName(string? separator)
    {
        // For B nested in A, the result is A's name for the same separator, then the separator (or
        // a fixed default when none is given), then B's namespace part and name.
        if (HasParent())
            return wsn!.ResolveName(separator) + (separator ?? StringTable2.pzc(1680879523)) + BuildSimpleFullName();

        // With no namespace part, the bare Name is used; otherwise the namespace part and Name are
        // joined with a fixed string.
        if (string.IsNullOrEmpty(name))
            return Name;
        else
            return name + StringTable2.pzc(1680916281) + Name;
    }

    private string? BuildSimpleFullName()
    {
        if (string.IsNullOrEmpty(name))
            return Name;
        else
            return name + StringTable2.pzc(1680916281) + Name;
    }

    #endregion

    #region Element Type

    /// <summary>
    /// Gets the type of this element.
    /// </summary>
    public virtual DesignNode? GetResolvedTarget()
    {
        // A node without a scope cannot be resolved and yields null.
        var element = GetScope();
        if (element is null)
            return null;
        return element.yho().fao(this);
    }

    #endregion

    #region Target Element

    public virtual TypeSymbol GetOwnerNode() => this;

    internal void SetTarget(ILabeled value)
    {
        target = value;
    }

    #endregion

    public override void Accept(IDeclarationVisitor visitor)
    {
        visitor.__nad3b73400009815759caac35(this);
    }

    protected override string? __n2ba381e6365b71558b87fce1(string? separator)
    {
        return ResolveName(separator);
    }

    public bool IsDerivedNode() => this is ForwardingTypeWrapper;

    public virtual TypeSymbol GetRootNode()
    {
        return this;
    }

    public ChainNode AsNamedNode()
    {
        return this;
    }

    #region Resolution

    private protected DesignNode GetResolved() => resolvedTarget ??= ResolveChain();

    private TypeSymbol CloneNode()
    {
        // Copies the namespace part, name, scope and target, and rebuilds the parent chain by
        // cloning each parent in turn, so the clone shares no parent objects with the original. It
        // assumes a scope and target are present.
        TypeSymbol result = new TypeSymbol(GetDisplayName(), Name, GetScope()!, GetTarget()!);
        if (wsn != null) result.wsn = wsn.CloneNode();

        return result;
    }

    private DesignNode ResolveChain()
    {
        // Failing to resolve the node at all raises a ProcessingException that names the node.
        var root = GetResolvedTarget() ?? throw new ProcessingException(string.Format(StringTable2.pzc(1681062810), AsNamedNode().wqe));

        // A resolved cnt node is followed: its clone is resolved again through the scope, and this
        // repeats until a node that is not cnt is reached.
        if (root is cnt item)
        {
            var visitedItems = new HashSet<DesignNode> { item };

            while (true)
            {
                var clone = item.CloneNode();
                var newRoot = GetScope()!.yho().fao(clone)
                    ?? throw new ProcessingException(string.Format(StringTable2.pzc(1681062821), AsNamedNode().wqe));

                item = (newRoot as cnt)!;
                if (item is not null)
                {
                    // If any cnt node comes up a second time the chain loops, so resolution stops
                    // with an exception instead of running forever.
                    if (!visitedItems.Add(item))
                        throw new ProcessingException(string.Format(StringTable2.pzc(1681062680), AsNamedNode().wqe));
                }
                else
                {
                    // The first node that is not cnt becomes the result and is cached by
                    // GetResolved.
                    root = newRoot;
                    break;
                }
            }
        }

        return root;
    }

    #endregion

    #region ChainNode

    string ChainNode.wqe =>
        gy.egl(this, false, true, false);

    string? ChainNode.wqd
    {
        get
        {
            // When this node has no namespace part, the nearest ancestor that has one supplies it;
            // a top-level node without one gives null.
            string? result = Empty.Nullify(GetDisplayName());
            if (result == null)
            {
                var parent = wsn;
                if (parent is null)
                    return null;
                result = ((ChainNode)parent).wqd;
            }

            return result;
        }
    }

    ChainNode ChainNode.GetParentNode() => GetResolved().GetParent();

    bool ChainNode.IsChildOfRoot()
    {
        // Nodes that cannot be resolved are reported as not children of the root, without forcing
        // resolution.
        if (!IsResolvable())
            return false;

        return GetResolved().IsChildOfRoot();
    }

    private bool IsResolvable()
    {
        // The type checks run before GetScope() is used, so these kinds of node return false
        // without needing a scope.
        if (this is ObjectReference)
            return false;

        if (this is ForwardingTypeWrapper && this is not GenericInstanceName && this is not TokenBase)
            return false;

        // Only nodes that the scope reports as MatchResult.Resolved go on to the flag check.
        if (GetScope()!.yhw().__n08ed003021fce01326bb719b(this) is not MatchResult.Resolved)
            return false;

        if (!ComputeFlag())
            return false;

        return true;
    }

    private bool ComputeFlag()
    {
        // ObjectReference nodes take the flag from their own jtz result and never cache it in
        // flagOverride.
        if (this is ObjectReference item)
            return item.jtz();

        if (this is ForwardingTypeWrapper && this is not GenericInstanceName && this is not TokenBase)
            return false;

        // The first call stores the resolved node's value in flagOverride; later calls, and
        // GetIsVisible, return the stored value.
        return flagOverride ??= GetResolved().GetIsVisible();
    }

    bool ChainNode.IsFlagged() => ComputeFlag();

    bool ChainNode.IsColumnSet() => this is ColumnSet;

    bool Attribute2.IsKindOne() => GetResolved().IsKindOne();

    string IGenericTarget.GetPreferredName() => GetSimpleName();

    /// <summary>
    /// Derived from Name once and cached until the Name setter clears it.
    /// </summary>
    protected virtual string GetSimpleName() => cachedSimpleName ??= TypeKey.xtu(Name);

    string ChainNode.GetQualifiedName() =>
        gy.egl(this, true, true, false);

    ChainNode? IDescriptor.GetOwner()
    {
        // An ObjectReference whose ygq result is a TypeSymbol reports that node as its owner;
        // otherwise the parent is used.
        if (this is ObjectReference ai)
        {
            if (ai.ygq() is TypeSymbol ownerElement)
                return ownerElement;
        }

        return wsn;
    }

    ChainNode? ChainNode.GetDefaultChild()
    {
        if (!IsResolvable())
            return null;

        var resolved = GetResolved();
        // A default child is only asked for when the resolved node is a child of the root, so
        // callers get null in every other case.
        if (!resolved.IsChildOfRoot())
            return null;

        return resolved.GetDefaultChild();
    }

    ChainNode? ChainNode.GetSecondary() =>
        (this as ForwardingTypeWrapper)?.GetSecondary();

    /// <summary>
    /// Only ColumnSet nodes have a rank; every other node reports 0.
    /// </summary>
    int ChainNode.GetRank() =>
        (this as ColumnSet)?.xhq() ?? 0;

    ChainNode ChainNode.MakeColumnSet() => new ColumnSet(this);

    ChainNode ChainNode.MakeColumnSet(int rank) => new ColumnSet(this, rank);

    bool ChainNode.IsGenericInstance() => this is GenericInstanceName;

    bool ChainNode.IsObjectReference() => this is ObjectReference;

    ChainNode ChainNode.GetDefinition()
    {
        // A generic instance reports its secondary node as its definition; all other nodes are
        // their own definition.
        if (this is GenericInstanceName genericName)
            return genericName.GetSecondary();
        return this;
    }

    bool ChainNode.IsDualProvider() => this is IDualProvider;

    bool ChainNode.IsSentinel() => this is Sentinel;

    bool ChainNode.IsArray() => this is ArrayTypeSymbol;

    bool ChainNode.IsMethodSignature() => this is MethodSignatureName;

    ya? ChainNode.GetOrigin() => GetScope()?.yhm();

    /// <summary>
    /// Generic instances count as having content even when they have no attributes.
    /// </summary>
    bool ChainNode.HasContent() => this is GenericInstanceName ||
                                   HasAttributes;

    int ChainNode.GetPosition()
    {
        if (this is ObjectReference sd)
            return sd.jtv();
        // Only ObjectReference nodes have a position; asking any other node throws.
        throw new InvalidOperationException(StringTable2.pzc(1681062729));
    }

    IReadOnlyList<Member> IMembered.GetMembers()
    {
        var resolved = GetResolved();
        // Members come from the resolved node, with a shared empty array when it has no children.
        return resolved.HasChildren ? resolved.Children : Array.Empty<Member>();
    }

    ChainNode[] ChainNode.GetArguments()
    {
        // Type arguments of a generic instance take priority; attributes are used only when there
        // are none, so a node never returns both.
        if (this is GenericInstanceName genericName && genericName.HasTypeArguments())
            return genericName.GetTypeArguments().ToArray<TypeSymbol>();
        else if (HasAttributes)
            return Attributes.ToArray<ObjectReference>();
        else
            return Array.Empty<ChainNode>();
    }

    ModifierSet IDescriptor.GetModifiers()
    {
        var resolved = GetResolved();

        ModifierSet cm;

        // Only the visibility bits are examined. A value that matches no listed case throws, so
        // new visibility values must be added here.
        switch (resolved.GetFlags() & NodeFlags.VisibilityMask)
        {
            case NodeFlags.NotPublic:
                cm = ModifierSet.Internal;
                break;
            case NodeFlags.Public:
                cm = ModifierSet.Public;
                break;
            case NodeFlags.NestedPublic:
                cm = ModifierSet.Nested | ModifierSet.Public;
                break;
            case NodeFlags.NestedPrivate:
                cm = ModifierSet.Nested;
                break;
            case NodeFlags.NestedFamily:
                cm = ModifierSet.Nested | ModifierSet.Protected;
                break;
            case NodeFlags.NestedAssembly:
                cm = ModifierSet.Nested | ModifierSet.Internal;
                break;
            case NodeFlags.NestedFamANDAssem:
                cm = ModifierSet.Nested | ModifierSet.PrivateProtected;
                break;
            case NodeFlags.NestedFamORAssem:
                cm = ModifierSet.Nested | ModifierSet.ProtectedInternal;
                break;
            default:
                throw new InvalidOperationException();
        }

        // Extra modifiers are added from single flags on the resolved node after the visibility is
        // chosen.
        if (resolved.HasBit7())
            cm |= ModifierSet.Abstract;
        if (resolved.HasBit8())
            cm |= ModifierSet.Sealed;
        if (resolved.GetSource())
            cm |= ModifierSet.SpecialName;
        if (resolved.HasBit13())
            cm |= ModifierSet.Serializable;
        return cm;
    }

    bool ChainNode.IsInterface() => GetResolved().HasBit5();

    bool ChainNode.IsNested() => HasParent();

    bool ChainNode.IsSerializable() => GetResolved().HasBit13();

    bool ChainNode.IsImport() => GetResolved().HasBit12();

    IEnumerable<ChainNode> ChainNode.GetDerivedNodes() => GetNodes();

    string ChainNode.ToString() => gy.egl(this, false, true, true);

    bool IDescriptor.IsStatic()
    {
        var resolved = GetResolved();
        // A node counts as static only when both flags are set, the same two that add Abstract and
        // Sealed in GetModifiers.
        return resolved.HasBit7() && resolved.HasBit8();
    }

    IEnumerable<ChainNode> ChainNode.EnumerateNodes(FilterMode mode) => EnumerateNodes(mode);

    protected virtual IEnumerable<ChainNode> EnumerateNodes(FilterMode mode) => GetResolved().EnumerateNodes(mode);

    IEnumerable<SourceInfo> ChainNode.EnumerateSources(FilterMode mode) => EnumerateSources(mode);

    protected virtual IEnumerable<SourceInfo> EnumerateSources(FilterMode mode) => GetResolved().EnumerateSources(mode);

    IEnumerable<EventDeclaration> ChainNode.EnumerateEvents(FilterMode mode) => EnumerateEvents(mode);

    protected virtual IEnumerable<EventDeclaration> EnumerateEvents(FilterMode mode) => GetResolved().EnumerateEvents(mode);

    IEnumerable<IDisplayable> ChainNode.EnumerateDisplayables(FilterMode mode) => EnumerateDisplayables(mode);

    protected virtual IEnumerable<IDisplayable> EnumerateDisplayables(FilterMode mode) => GetResolved().EnumerateDisplayables(mode);

    IEnumerable<Channel> ChainNode.EnumerateChannels(FilterMode mode) => EnumerateChannels(mode);

    protected virtual IEnumerable<Channel> EnumerateChannels(FilterMode mode) => GetResolved().EnumerateChannels(mode);

    IEnumerable<FieldDeclaration> ChainNode.EnumerateFields(FilterMode mode) => EnumerateFields(mode);

    protected virtual IEnumerable<FieldDeclaration> EnumerateFields(FilterMode mode) => GetResolved().EnumerateFields(mode);

    IEnumerable<IDescriptor> ChainNode.EnumerateDescriptors(FilterMode mode)
    {
        // Results come in a fixed order (nodes, sources, events, displayables, channels, fields);
        // the casts rely on interface covariance, and each part runs only when the combined
        // sequence is enumerated.
        return ((IEnumerable<IDescriptor>)EnumerateNodes(mode))
            .Concat((IEnumerable<IDescriptor>)EnumerateSources(mode))
            .Concat((IEnumerable<IDescriptor>)EnumerateEvents(mode))
            .Concat((IEnumerable<IDescriptor>)EnumerateDisplayables(mode))
            .Concat((IEnumerable<IDescriptor>)EnumerateChannels(mode))
            .Concat((IEnumerable<IDescriptor>)EnumerateFields(mode))
            ;
    }

    /// <summary>
    /// The ChainNode argument is cast to TypeSymbol, so another implementation of ChainNode would
    /// throw InvalidCastException here.
    /// </summary>
    bool ChainNode.IsDerivedFrom(ChainNode b) => IsDerivedFrom((TypeSymbol)b, false);

    bool ChainNode.IsCompatibleWith(ChainNode rhs) => IsCompatibleWith((TypeSymbol)rhs);

    pi ChainNode.GetBinding(ChainNode b) => GetBinding((TypeSymbol)b);

    bool ChainNode.ContainsNode(ChainNode b) => ContainsNode((TypeSymbol)b);

    #endregion

    #region TypeSymbol

    internal bool IsEquivalentTo(TypeSymbol item) => cop.rvh(this, item, DefaultOptions);

    internal bool IsDerivedFrom(TypeSymbol item, bool asc)
    {
        if (item == null)
            throw new ArgumentNullException(StringTable2.pzc(1681062548));

        // Without a scope, or when the scope gives no yhw result, nothing can be compared and the
        // answer is false.
        var sfBoot = item.GetScope()?.yhw();
        if (sfBoot == null)
            return false;

        // This element must not be derived from the same elements.
        if (IsEquivalentTo(item))
            return false;

        // Any node is treated as derived from the item that matches the scope's xey() result,
        // provided the node is not that item itself.
        if (item.IsEquivalentTo(sfBoot.xey()))
            return true;

        // Owner comparison is requested by the caller but turned off when the item is ground under
        // TermExtensions.
        if (asc)
            asc = !TermExtensions.IsGround(item);

        foreach (TypeSymbol visited in ChainWalker2.EnumerateChildren(AsNamedNode()))
        {
            // When comparing by owner, each visited node is replaced by GetOwnerNode(), which for
            // this class is the node itself but may differ in derived classes.
            var current = asc ? visited.GetOwnerNode() : visited;
            if (current.IsEquivalentTo(item))
                return true;
        }

        return false;
    }

    internal virtual bool ContainsNode(TypeSymbol item)
    {
        if (item == null)
            throw new ArgumentNullException(StringTable2.pzc(1681062553));

        // An interface item is searched for among this node's memoized nodes; any other item is
        // checked with IsDerivedFrom using owner comparison.
        if (item.AsNamedNode().IsInterface())
        {
            foreach (TypeSymbol element in GetNodes())
            {
                if (element.IsEquivalentTo(item))
                    return true;
            }
            return false;
        }
        else
        {
            return IsDerivedFrom(item, true);
        }
    }

    internal virtual bool IsCompatibleWith(TypeSymbol item)
    {
        return AreRelated(this, item);
    }

    internal static bool AreRelated(TypeSymbol source, TypeSymbol? target)
    {
        if (target is null)
            return false;

        // Checks run from cheapest to broadest: equivalence, derivation, then a recursive check
        // over the target's nodes, then the ygr rules of an ObjectReference target when its ygs()
        // is true.
        if (source.IsEquivalentTo(target))
            return true;

        if (target.IsDerivedFrom(source, false))
            return true;

        foreach (var item in target.GetNodes())
        {
            // Calls the virtual IsCompatibleWith, so a derived class's override takes part in the
            // recursion.
            if (source.IsCompatibleWith(item))
                return true;
        }

        if (target is ObjectReference ai && ai.ygs())
        {
            foreach (Rule derivedFrom in ai.ygr())
            {
                if (AreRelated(source, derivedFrom.how()))
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The raw sequence is wrapped once and memoized, so later callers share one evaluation.
    /// </summary>
    internal IEnumerable<TypeSymbol> GetNodes() =>
        memoizedNodes ??= CreateNodesRaw(this).Memoize(true);

    internal pi GetBinding(TypeSymbol item)
    {
        if (item == null)
            throw new ArgumentNullException(StringTable2.pzc(1681062542));

        // Bindings are only built from a node that is not an interface to an interface item; any
        // other pairing throws before the cache is touched.
        if (AsNamedNode().IsInterface())
            throw new InvalidOperationException(StringTable2.pzc(1681062579));

        if (!item.AsNamedNode().IsInterface())
            throw new ArgumentException(string.Format(StringTable2.pzc(1681062645), item));

        var w = valueCache;
        // Items already in the cache are returned before the compatibility check, which therefore
        // runs only the first time an item is bound.
        if (w is not null && w.TryGetValue(item, out object? result))
            return (pi)result;

        if (!item.IsCompatibleWith(this))
            throw new ArgumentException(StringTable2.pzc(1681062420));

        // EnsureInitialized creates the table once even when several threads reach this at the
        // same time.
        if (w is null)
            w = LazyInitializer.EnsureInitialized(ref valueCache);

        // ConditionalWeakTable calls CreateBindingValue only for items it does not yet hold, and
        // keeps the entry only while the item itself is alive.
        return (pi)w.GetValue(item, CreateBindingValue);
    }

    private pi BuildBinding(TypeSymbol other)
    {
        // Only the other node's entries that IsUnboundEntry accepts need a match; with none, the
        // binding gets empty arrays.
        var pending = other.GetEntries().Where(IsUnboundEntry).ToList();
        var declos = Array.Empty<SourceInfo>();

        if (pending.Count > 0)
        {
            declos = new SourceInfo[pending.Count];

            // Candidates are filtered and memoized once, so every pending entry scans the same
            // list without recomputing it.
            var candidates = CreateEntryEnumerable().Where(IsBindableEntry).Memoize(true);

            for (int i = 0; i < pending.Count; ++i)
            {
                var relation = pending[i];
                var match = default(MemberPair);

                foreach (var candidate in candidates)
                {
                    var candidateItem = candidate.Item;
                    if (candidateItem.xsj())
                    {
                        // A candidate that passes xsj() matches when any expression from its xsi()
                        // list matches the pending entry; this test runs before the name test.
                        if (candidateItem.xsi().Any(expression => MatchesEntry(relation, expression)))
                        {
                            match = candidate;
                            break;
                        }
                    }

                    if (candidateItem.hul())
                    {
                        var candidateExpression = candidate.Expression;
                        // Otherwise a candidate passing hul() matches when the names are equal
                        // under ordinal comparison and hpf accepts it.
                        if (string.CompareOrdinal(candidateExpression.Name, relation.Expression.Name) == 0 &&
                            relation.Expression.hpf(candidateExpression))
                        {
                            match = candidate;
                            break;
                        }
                    }
                }

                // A default MemberPair has a null Expression, which marks that no candidate
                // matched.
                if (match.Expression == null)
                {
                    // Without a match, entries for which hut() is true throw; the rest are bound
                    // to their own declaration.
                    if (relation.Item.hut())
                        throw new Exception(string.Format(StringTable2.pzc(1681062409), this, relation.Expression, other));
                    match = relation;
                }

                // declos lines up index by index with pending, so declos[i] holds the match for
                // pending[i].
                declos[i] = (SourceInfo)match.Expression.xrb();
            }
        }

        var result = default(pi);
        result.ghq((ChainNode)this);
        result.ghr((ChainNode)other);
        result.ghq((IReadOnlyList<SourceInfo>)declos);
        // The declarations of the pending entries are stored in the same order as declos.
        result.ghr((IReadOnlyList<SourceInfo>)pending.Select(entry => GetEntryDeclaration(entry)).ToArray());
        return result;
    }

    internal IEnumerable<MemberPair> GetEntries() =>
        memoizedEntries ??= CreateEntriesMemoized(this).Memoize(true);

    private static IEnumerable<MemberPair> CreateEntriesMemoized(TypeSymbol item)
    {
        return CreateEntriesRaw(item);
    }

    private object CreateBindingValue(TypeSymbol item)
    {
        return BuildBinding(item);
    }

    #endregion

    /// <summary>
    /// Pairs an item with its expression; a default instance has a null Expression, which
    /// BuildBinding uses to mean no match.
    /// </summary>
    internal readonly struct MemberPair
    {
        public readonly Item Item;
        public readonly Expression Expression;

        public MemberPair(Item item, Expression expression)
        {
            Item = item;
            Expression = expression;
        }
    }
}
