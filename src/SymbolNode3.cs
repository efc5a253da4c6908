/*
 * Holds one symbol node's state as three bit-field words (flags, modifiers, extra flags), a set of
 * lazily created collections, and a proxy object. Most members are paired test/set methods over
 * those words. The setters for the kind values in Format and the modifier values in
 * ImplementationFlags clear the whole mask before OR-ing in the new value, so the values within
 * one mask replace one another. Once the node is frozen, Flag2048 and Flag4096 cannot change. The
 * proxy is created under a lock on the node, and only when IsTrivial holds. CloneFrom copies a
 * node through a ConverterHost, and ResolveAliasTarget walks outward through parent scopes to find
 * and cache one matching node.
 */
using System;
using System.Linq;

internal sealed class SymbolNode3 :
    AttributeProvider,
    IBindable,
    IContainer3,
    IEmittable,
    IAnnotated,
    IItemList,
    ExportDescriptor,
    IDisposableNode
{
    #region Instance Fields

    /// <summary>
    /// Main bit word behind every Is/Has/Set method that uses Format; the constructors set it
    /// before testing Flag16.
    /// </summary>
    private Format flags;
    private ImplementationFlags modifiers;
    private DeclFlags extraFlags;
    /// <summary>
    /// Created on first call to AttributeList(), and HasAttributeList reads it without creating it.
    /// </summary>
    private TypeParameterList attributeList;
    private AttributeList annotations;
    private Address2 kind;
    private EntryInfo2 proxy;
    private MessageOptions source;
    private ParameterNameBuilder location;
    private ChildCollection children;

    #endregion

    #region Instance Fields (Private)

    /// <summary>
    /// Assigned only in the constructors and only when Flag16 is clear, so a node built with Flag16
    /// set keeps a null container for its whole life; flag changes made later do not create one.
    /// </summary>
    private readonly SymbolEntry container;

    #endregion

    #region Instance Constructors

    /// <summary>
    /// SetFlags must run before HasFlag16 is tested, because that test decides whether the
    /// container is built. The kind passed in is later checked by EnsureProxyRegistered, and only a
    /// value other than None gets the proxy registered.
    /// </summary>
    public SymbolNode3(string name, Address2 kind, Format flags, ImplementationFlags modifiers, bool isVisible, bool isStatic, ConfigurationMode mode) : base(name, isVisible, isStatic, mode)
    {
        SetKind(kind);
        SetFlags(flags);
        SetModifiers(modifiers);
        if (!HasFlag16())
            container = new(StringTable4.Get(-662119401), default, default, default);
    }

    /// <summary>
    /// Kind and modifiers are left at their defaults here. The defined state is set to the opposite
    /// of Flag16, so Flag16 clear means defined and with a container.
    /// </summary>
    internal SymbolNode3(string name, Format flags) : base(name)
    {
        SetFlags(flags);

        SetIsDefined(!HasFlag16());
        if (!HasFlag16())
            container = new(StringTable4.Get(-662119401), default, default, default);
    }

    #endregion

    #region Instance Properties (Public)

    public Format GetFlags() => flags;
    public void SetFlags(Format value) => flags = value;

    public ImplementationFlags GetModifiers() => modifiers;
    public void SetModifiers(ImplementationFlags value) => modifiers = value;

    public DeclFlags GetExtraFlags() => extraFlags;
    public void SetExtraFlags(DeclFlags value) => extraFlags = value;

    /// <summary>
    /// Lazy pair: the getter allocates on first use, while HasAttributeList uses ?. so a null list
    /// gives null &gt; 0, which is false, without allocating. Call the Has method first to avoid
    /// creating empty lists.
    /// </summary>
    public TypeParameterList AttributeList() => attributeList ?? (attributeList = new(this));
    public bool HasAttributeList() => attributeList?.GetCount() > 0;

    public AttributeList Annotations() => annotations ?? (annotations = new(this));
    public bool HasAnnotations() => annotations?.Count > 0;

    public Address2 GetKind() => kind;
    public void SetKind(Address2 value) => kind = value;

    /// <summary>
    /// May create and register the proxy as a side effect; when IsTrivial is false and no proxy was
    /// set, this returns null.
    /// </summary>
    public EntryInfo2 GetProxy()
    {
        EnsureProxyRegistered();
        return proxy;
    }

    public void SetProxy(EntryInfo2 value) => proxy = value;

    public MessageOptions GetSource() => source;
    public void SetSource(MessageOptions value) => source = value;

    public ParameterNameBuilder GetLocation() => location;
    public void SetLocation(ParameterNameBuilder value) => location = value;

    /// <summary>
    /// Same lazy pattern as AttributeList: HasChildren returns false while the collection has never
    /// been created.
    /// </summary>
    public ChildCollection GetChildren() => children ?? (children = new(this));
    public bool HasChildren() => children?.Count > 0;

    public SymbolEntry GetContainer() => container;

    #endregion

    #region Instance Properties (Flags)

    public bool IsKindNone()
    {
        return (GetFlags() & Format.KindMask) == Format.KindNone;
    }
    /// <summary>
    /// True replaces the whole kind field with KindNone; false clears only KindNone's bits and
    /// leaves the rest of the word alone.
    /// </summary>
    public void ResetKind(bool value)
    {
        if (value)
        {
            SetFlags(GetFlags() & (~Format.KindMask));
            SetFlags(GetFlags() | Format.KindNone);
        }
        else
            SetFlags(GetFlags() & ~Format.KindNone);
    }

    /// <summary>
    /// Same pattern for each kind below: true clears every KindMask bit and then ORs in this kind,
    /// so at most one kind value is stored at a time; false removes only this value's bits.
    /// </summary>
    public bool IsKindOne()
    {
        return (GetFlags() & Format.KindMask) == Format.KindOne;
    }
    public void SetKindOne(bool value)
    {
        if (value)
        {
            SetFlags(GetFlags() & (~Format.KindMask));
            SetFlags(GetFlags() | Format.KindOne);
        }
        else
            SetFlags(GetFlags() & ~Format.KindOne);
    }

    public bool IsKindTwo()
    {
        return (GetFlags() & Format.KindMask) == Format.KindTwo;
    }
    public void SetKindTwo(bool value)
    {
        if (value)
        {
            SetFlags(GetFlags() & (~Format.KindMask));
            SetFlags(GetFlags() | Format.KindTwo);
        }
        else
            SetFlags(GetFlags() & ~Format.KindTwo);
    }

    public bool IsKindThree()
    {
        return (GetFlags() & Format.KindMask) == Format.KindThree;
    }
    public void SetKindThree(bool value)
    {
        if (value)
        {
            SetFlags(GetFlags() & (~Format.KindMask));
            SetFlags(GetFlags() | Format.KindThree);
        }
        else
            SetFlags(GetFlags() & ~Format.KindThree);
    }

    public bool IsKindFour()
    {
        return (GetFlags() & Format.KindMask) == Format.KindFour;
    }
    public void SetKindFour(bool value)
    {
        if (value)
        {
            SetFlags(GetFlags() & (~Format.KindMask));
            SetFlags(GetFlags() | Format.KindFour);
        }
        else
            SetFlags(GetFlags() & ~Format.KindFour);
    }

    public bool IsKindFive()
    {
        return (GetFlags() & Format.KindMask) == Format.KindFive;
    }
    public void SetKindFive(bool value)
    {
        if (value)
        {
            SetFlags(GetFlags() & (~Format.KindMask));
            SetFlags(GetFlags() | Format.KindFive);
        }
        else
            SetFlags(GetFlags() & ~Format.KindFive);
    }

    public bool IsKindSix()
    {
        return (GetFlags() & Format.KindMask) == Format.KindSix;
    }
    public void SetKindSix(bool value)
    {
        if (value)
        {
            SetFlags(GetFlags() & (~Format.KindMask));
            SetFlags(GetFlags() | Format.KindSix);
        }
        else
            SetFlags(GetFlags() & ~Format.KindSix);
    }

    /// <summary>
    /// Flag16 controls whether the constructors build the container, and ResolveAliasTarget returns
    /// the node itself when it is set.
    /// </summary>
    public bool HasFlag16()
    {
        return (GetFlags() & Format.Flag16) != 0;
    }
    public void SetFlag16(bool value)
    {
        if (value)
            SetFlags(GetFlags() | Format.Flag16);
        else
            SetFlags(GetFlags() & ~Format.Flag16);
    }

    public bool HasFlag32()
    {
        return (GetFlags() & Format.Flag32) != 0;
    }
    public void SetFlag32(bool value)
    {
        if (value)
            SetFlags(GetFlags() | Format.Flag32);
        else
            SetFlags(GetFlags() & ~Format.Flag32);
    }

    public bool HasFlag64()
    {
        return (GetFlags() & Format.Flag64) != 0;
    }
    public void SetFlag64(bool value)
    {
        if (value)
            SetFlags(GetFlags() | Format.Flag64);
        else
            SetFlags(GetFlags() & ~Format.Flag64);
    }

    public bool HasFlag128()
    {
        return (GetFlags() & Format.Flag128) != 0;
    }
    public void SetFlag128(bool value)
    {
        if (value)
            SetFlags(GetFlags() | Format.Flag128);
        else
            SetFlags(GetFlags() & ~Format.Flag128);
    }

    /// <summary>
    /// FindAliasTarget uses this test to filter candidate nodes.
    /// </summary>
    public bool LacksFlag256()
    {
        return (GetFlags() & Format.Flag256) == 0;
    }
    public void SetLacksFlag256(bool value)
    {
        if (value)
        {
            SetFlags(GetFlags() & ~Format.Flag256);
        }
        else
            SetFlags(GetFlags());
    }

    public bool HasFlag256()
    {
        return (GetFlags() & Format.Flag256) == Format.Flag256;
    }
    /// <summary>
    /// The clear-then-set for true has the same net effect as a plain OR.
    /// </summary>
    public void SetFlag256(bool value)
    {
        if (value)
        {
            SetFlags(GetFlags() & ~Format.Flag256);
            SetFlags(GetFlags() | Format.Flag256);
        }
        else
            SetFlags(GetFlags() & ~Format.Flag256);
    }

    public bool HasFlag512()
    {
        return (GetFlags() & Format.Flag512) != 0;
    }
    public void SetFlag512(bool value)
    {
        if (value)
            SetFlags(GetFlags() | Format.Flag512);
        else
            SetFlags(GetFlags() & ~Format.Flag512);
    }

    public bool HasFlag1024()
    {
        return (GetFlags() & Format.Flag1024) != 0;
    }
    public void SetFlag1024(bool value)
    {
        if (value)
            SetFlags(GetFlags() | Format.Flag1024);
        else
            SetFlags(GetFlags() & ~Format.Flag1024);
    }

    public bool HasFlag2048()
    {
        return (GetFlags() & Format.Flag2048) != 0;
    }
    /// <summary>
    /// Once IsFrozen is true, any attempt to change the bit throws InvalidOperationException. A
    /// call that passes the current value still succeeds: if the bit is set and the node is frozen,
    /// SetFlag2048(true) does nothing and SetFlag2048(false) throws.
    /// </summary>
    public void SetFlag2048(bool value)
    {
        if (IsFrozen() && HasFlag2048() != value)
            throw new InvalidOperationException();

        if (value)
            SetFlags(GetFlags() | Format.Flag2048);
        else
            SetFlags(GetFlags() & ~Format.Flag2048);
    }

    public bool HasFlag8192()
    {
        return (GetFlags() & Format.Flag8192) != 0;
    }
    public void SetFlag8192(bool value)
    {
        if (value)
            SetFlags(GetFlags() | Format.Flag8192);
        else
            SetFlags(GetFlags() & ~Format.Flag8192);
    }

    public bool HasFlag8()
    {
        return (GetFlags() & Format.Flag8) != 0;
    }
    public void SetFlag8(bool value)
    {
        if (value)
            SetFlags(GetFlags() | Format.Flag8);
        else
            SetFlags(GetFlags() & ~Format.Flag8);
    }

    public bool HasFlag4096()
    {
        return (GetFlags() & Format.Flag4096) != 0;
    }
    /// <summary>
    /// Same freeze guard as SetFlag2048. HasResolvableName requires both of these guarded bits.
    /// </summary>
    public void SetFlag4096(bool value)
    {
        if (IsFrozen() && HasFlag4096() != value)
            throw new InvalidOperationException();

        if (value)
            SetFlags(GetFlags() | Format.Flag4096);
        else
            SetFlags(GetFlags() & ~Format.Flag4096);
    }

    public bool HasFlag16384()
    {
        return (GetFlags() & Format.Flag16384) != 0;
    }
    public void SetFlag16384(bool value)
    {
        if (value)
            SetFlags(GetFlags() | Format.Flag16384);
        else
            SetFlags(GetFlags() & ~Format.Flag16384);
    }

    /// <summary>
    /// True only when every bit under ModifierMask is clear.
    /// </summary>
    public bool IsModifierNone()
    {
        return (GetModifiers() & ImplementationFlags.ModifierMask) == 0;
    }
    public void SetModifierNone(bool value)
    {
        if (value)
        {
            SetModifiers(GetModifiers() & ~ImplementationFlags.ModifierMask);
            SetModifiers(GetModifiers() | 0);
        }
        else
            SetModifiers(GetModifiers());
    }

    public bool IsModifierOne()
    {
        return (GetModifiers() & ImplementationFlags.ModifierMask) == ImplementationFlags.ModifierOne;
    }
    /// <summary>
    /// True makes ModifierOne the only value under ModifierMask; false clears just ModifierOne's
    /// bits.
    /// </summary>
    public void SetModifierOne(bool value)
    {
        if (value)
        {
            SetModifiers(GetModifiers() & ~ImplementationFlags.ModifierMask);
            SetModifiers(GetModifiers() | ImplementationFlags.ModifierOne);
        }
        else
            SetModifiers(GetModifiers() & ~ImplementationFlags.ModifierOne);
    }

    public bool IsModifierThree()
    {
        return (GetModifiers() & ImplementationFlags.ModifierMask) == ImplementationFlags.ModifierThree;
    }
    public void SetModifierThree(bool value)
    {
        if (value)
        {
            SetModifiers(GetModifiers() & ~ImplementationFlags.ModifierMask);
            SetModifiers(GetModifiers() | ImplementationFlags.ModifierThree);
        }
        else
            SetModifiers(GetModifiers() & ~ImplementationFlags.ModifierMask);
    }

    /// <summary>
    /// Requires all of Modifier4's bits to be set, not just any one of them.
    /// </summary>
    public bool HasModifier4()
    {
        return (GetModifiers() & ImplementationFlags.Modifier4) == ImplementationFlags.Modifier4;
    }
    public void SetModifier4(bool value)
    {
        if (value)
        {
            SetModifiers(GetModifiers() & ~ImplementationFlags.Modifier4);
            SetModifiers(GetModifiers() | ImplementationFlags.Modifier4);
        }
        else
            SetModifiers(GetModifiers() & ~ImplementationFlags.Modifier4);
    }

    public bool LacksModifier4()
    {
        return (GetModifiers() & ImplementationFlags.Modifier4) == 0;
    }
    public void SetLacksModifier4(bool value)
    {
        if (value)
        {
            SetModifiers(GetModifiers() & ~ImplementationFlags.Modifier4);
            SetModifiers(GetModifiers() | 0);
        }
        else
            SetModifiers(GetModifiers());
    }

    public bool HasModifier16()
    {
        return (GetModifiers() & ImplementationFlags.Modifier16) != 0;
    }
    public void SetModifier16(bool value)
    {
        if (value)
            SetModifiers(GetModifiers() | ImplementationFlags.Modifier16);
        else
            SetModifiers(GetModifiers() & ~ImplementationFlags.Modifier16);
    }

    public bool HasModifier128()
    {
        return (GetModifiers() & ImplementationFlags.Modifier128) != 0;
    }
    public void SetModifier128(bool value)
    {
        if (value)
            SetModifiers(GetModifiers() | ImplementationFlags.Modifier128);
        else
            SetModifiers(GetModifiers() & ~ImplementationFlags.Modifier128);
    }

    public bool HasModifier4096()
    {
        return (GetModifiers() & ImplementationFlags.Modifier4096) != 0;
    }
    public void SetModifier4096(bool value)
    {
        if (value)
            SetModifiers(GetModifiers() | ImplementationFlags.Modifier4096);
        else
            SetModifiers(GetModifiers() & ~ImplementationFlags.Modifier4096);
    }

    public bool HasModifier32()
    {
        return (GetModifiers() & ImplementationFlags.Modifier32) != 0;
    }
    public void SetModifier32(bool value)
    {
        if (value)
            SetModifiers(GetModifiers() | ImplementationFlags.Modifier32);
        else
            SetModifiers(GetModifiers() & ~ImplementationFlags.Modifier32);
    }

    public bool HasModifier8()
    {
        return (GetModifiers() & ImplementationFlags.Modifier8) != 0;
    }
    public void SetModifier8(bool value)
    {
        if (value)
            SetModifiers(GetModifiers() | ImplementationFlags.Modifier8);
        else
            SetModifiers(GetModifiers() & ~ImplementationFlags.Modifier8);
    }

    public bool HasExtraFlag1()
    {
        return (GetExtraFlags() & DeclFlags.ExtraFlag1) != 0;
    }
    public void SetExtraFlag1(bool value)
    {
        if (value)
            SetExtraFlags(GetExtraFlags() | DeclFlags.ExtraFlag1);
        else
            SetExtraFlags(GetExtraFlags() & ~DeclFlags.ExtraFlag1);
    }

    public bool HasExtraFlag2()
    {
        return (GetExtraFlags() & DeclFlags.ExtraFlag2) != 0;
    }
    public void SetExtraFlag2(bool value)
    {
        if (value)
            SetExtraFlags(GetExtraFlags() | DeclFlags.ExtraFlag2);
        else
            SetExtraFlags(GetExtraFlags() & ~DeclFlags.ExtraFlag2);
    }

    public bool HasExtraFlag4()
    {
        return (GetExtraFlags() & DeclFlags.ExtraFlag4) != 0;
    }
    public void SetExtraFlag4(bool value)
    {
        if (value)
            SetExtraFlags(GetExtraFlags() | DeclFlags.ExtraFlag4);
        else
            SetExtraFlags(GetExtraFlags() & ~DeclFlags.ExtraFlag4);
    }

    public bool HasExtraFlag8()
    {
        return (GetExtraFlags() & DeclFlags.ExtraFlag8) != 0;
    }
    public void SetExtraFlag8(bool value)
    {
        if (value)
            SetExtraFlags(GetExtraFlags() | DeclFlags.ExtraFlag8);
        else
            SetExtraFlags(GetExtraFlags() & ~DeclFlags.ExtraFlag8);
    }

    public bool HasExtraFlag16()
    {
        return (GetExtraFlags() & DeclFlags.ExtraFlag16) != 0;
    }
    public void SetExtraFlag16(bool value)
    {
        if (value)
            SetExtraFlags(GetExtraFlags() | DeclFlags.ExtraFlag16);
        else
            SetExtraFlags(GetExtraFlags() & ~DeclFlags.ExtraFlag16);
    }

    public bool HasExtraFlag32()
    {
        return (GetExtraFlags() & DeclFlags.ExtraFlag32) != 0;
    }
    public void SetExtraFlag32(bool value)
    {
        if (value)
            SetExtraFlags(GetExtraFlags() | DeclFlags.ExtraFlag32);
        else
            SetExtraFlags(GetExtraFlags() & ~DeclFlags.ExtraFlag32);
    }

    /// <summary>
    /// Both Flag4096 and Flag2048 must be set before the label is compared against the reserved
    /// names.
    /// </summary>
    public bool HasResolvableName()
    {
        if (!HasFlag4096() || !HasFlag2048())
            return false;

        return IsReservedName(LabelCore());
    }

    /// <summary>
    /// Plain == string equality, so the comparison is ordinal and case-sensitive against the two
    /// table strings.
    /// </summary>
    internal static bool IsReservedName(string name)
    {
        return
            name == StringTable4.Get(-662458257) ||
            name == StringTable4.Get(-662455662);
    }

    /// <summary>
    /// True only when Flag1024, Flag8192 and Modifier4096 are clear and no bit of ModifierOne,
    /// Modifier4 or ModifierMask is set. This result decides whether EnsureProxyRegistered creates
    /// a proxy and whether CloneFrom copies one.
    /// </summary>
    public bool IsTrivial()
    {
        return (GetFlags() & Format.Flag1024) == 0
            && (GetFlags() & Format.Flag8192) == 0
            && (GetModifiers() & ImplementationFlags.Modifier4096) == 0
            && (GetModifiers() & ImplementationFlags.ModifierOne) == 0
            && (GetModifiers() & ImplementationFlags.Modifier4) == 0
            && (GetModifiers() & ImplementationFlags.ModifierMask) == 0;
    }

    /// <summary>
    /// A direct cast: a null parent passes through as null, but a parent of any other type throws
    /// InvalidCastException.
    /// </summary>
    public SceneNode BaseReference()
    {
        return (SceneNode)base.ParentScope;
    }
    public void SetBaseReference(SceneNode value)
    {
        base.ParentScope = value;
    }
    #endregion

    #region Instance Methods

    /// <summary>
    /// Locks on the node itself (see GetLockObject), so concurrent callers cannot both see a null
    /// proxy and create two. Registration needs a base reference that exposes an archive and a kind
    /// other than None.
    /// </summary>
    internal void EnsureProxyRegistered()
    {
        lock (GetLockObject())
        {
            if (proxy == null && IsTrivial())
            {
                // The proxy is stored before registration, so a later call sees it as non-null and
                // does not try to register again.
                proxy = new(this);

                var archive = BaseReference()?.GetArchiveSource();
                if (archive != null && GetKind() != Address2.None)
                    archive.GetModule().GetContext().GetProxyRegistry().Register(proxy);
            }
        }
    }

    public override SymbolNode3 GetSelf() => this;

    /// <summary>
    /// Clones through a converter built on NoOpRewriter.Instance.
    /// </summary>
    public SymbolNode3 Clone() => CloneFrom(this, new(NoOpRewriter.Instance, this));

    /// <summary>
    /// The clone starts with kind None, so EnsureProxyRegistered would never register a proxy for
    /// it. Flags, modifiers, visibility, static state and configuration mode are copied through the
    /// constructor, which also builds a fresh container when Flag16 is clear.
    /// </summary>
    internal static SymbolNode3 CloneFrom(SymbolNode3 original, ConverterHost converter)
    {
        SymbolNode3 clone = new(
            original.LabelCore(),
            Address2.None,
            original.GetFlags(),
            original.GetModifiers(),
            original.IsVisible(),
            original.IsStatic(),
            original.GetConfigurationMode());

        // The converter context's current node is saved here and restored before returning, so a
        // clone nested inside another clone's copy puts back the outer node.
        var previous = converter.Context().GetCurrent();

        // The clone is made current before any child, signature or parameter is copied, so the
        // converter resolves those against the clone rather than the original.
        converter.Context().SetCurrent(clone);
        FlaggedNode.CloneChildrenInto(original, clone, converter);

        // The return type goes through converter.Resolve so it can be remapped.
        clone.GetSignature().Assign(converter.Resolve(original.GetSignature().GetReturnType()));

        if (original.GetSignature().GetReturnParameter() is not null)
        {
            clone.GetSignature().Assign(SymbolEntry.CloneWith(original.GetSignature().GetReturnParameter(), converter));
            // The copied return parameter is pointed back at the clone; left alone, it would keep
            // its copied link.
            clone.GetSignature().GetReturnParameter().SetSignature(clone);
        }

        // The same MessageOptions object is assigned to the clone, so both nodes share one source
        // object.
        if (original.GetSource() != null)
            clone.SetSource(original.GetSource()!);

        // Each collection below is copied only when the original's Has method is true, so empty
        // collections are not created on either node.
        if (original.HasParameters())
            foreach (var parameter in original.Parameters())
                clone.Parameters().Add(SymbolEntry.CloneWith(parameter, converter));

        if (original.HasChildren())
            foreach (var child in original.GetChildren())
                clone.GetChildren().Add(converter.Resolve(child));

        if (original.HasAnnotations())
            foreach (var annotation in original.Annotations())
                clone.Annotations().Add(ItemContainer.CloneWith(annotation, converter));

        if (original.HasAttributeList())
            foreach (var item in original.AttributeList())
                clone.AttributeList().Append(ReplicaSnapshot.CopyState(item));

        // GetProxy on the original may create and register the original's own proxy as a side
        // effect. The clone's proxy is then set directly, so the clone never takes the
        // registration path.
        if (original.IsTrivial())
            clone.SetProxy(EntryInfo2.CloneFor(original.GetProxy(), clone, converter));

        converter.Context().SetCurrent(previous);
        return clone;
    }

    /// <summary>
    /// Visit order is node, header, signature, signature annotations if present, source if not
    /// null, attribute list, children, then annotations. The last three use the creating accessors,
    /// so visiting allocates those collections even when they are empty.
    /// </summary>
    public override void AcceptVisitor(IVisitor2 visitor)
    {
        visitor.Visit(this);
        Header().Accept(visitor);
        GetSignature().Accept(visitor);

        if (GetSignature().HasAnnotations())
            GetSignature().Annotations().Accept(visitor);

        GetSource()?.AcceptVisitor(visitor);

        AttributeList().Accept(visitor);

        GetChildren().Accept(visitor);

        Annotations().Accept(visitor);
    }

    /// <summary>
    /// The node itself is the lock, so any outside code that locks on the node contends with
    /// EnsureProxyRegistered.
    /// </summary>
    public object GetLockObject() => this;

    /// <summary>
    /// Returns the node itself unless Flag64 is set, Flag256 and Flag16 are clear, and a base
    /// reference exists without bit 5. Otherwise it searches once and caches the result, including
    /// a result that is the node itself.
    /// </summary>
    internal SymbolNode3 ResolveAliasTarget()
    {
        if (!HasFlag64())
            return this;

        if (HasFlag256())
            return this;

        if (HasFlag16())
            return this;

        var baseNode = BaseReference();
        if (baseNode is null || baseNode.IsBit5Set())
            return this;

        if (aliasTarget == null)
            aliasTarget = FindAliasTarget();

        return aliasTarget;
    }
    /// <summary>
    /// Written only by ResolveAliasTarget and never cleared here, so later changes to flags or
    /// scopes do not change a result already found.
    /// </summary>
    private SymbolNode3? aliasTarget;

    /// <summary>
    /// Starts at the base reference's parent scope and moves outward one target at a time. It
    /// returns the node itself as soon as a scope or its target is null.
    /// </summary>
    private SymbolNode3 FindAliasTarget()
    {
        var name = LabelCore();
        var arity = GetArity();
        var depth = GetDepth();
        var scope = GetConfigurationMode();

        ScopedItem? scopeItem = BaseReference()?.GetParent();
        for (;;)
        {
            if (scopeItem == null)
                return this;

            var target = scopeItem.GetTarget();
            if (target == null)
                return this;

            // Candidates must be another node lacking Flag256 with the same label, depth, arity
            // and configuration mode. Take(2) is enough to tell zero, one or many apart without
            // scanning everything.
            var matches = target.GetEvents().Where(k => k != this && k.LacksFlag256() && k.LabelCore() == name && k.GetDepth() == depth && k.GetArity() == arity && k.GetConfigurationMode() == scope).Take(2).ToList();
            // Two or more matches at the same level throw AmbiguousMatchException instead of
            // picking one.
            if (matches.Count > 1)
                throw new System.Reflection.AmbiguousMatchException(StringTable4.Get(-661693713));

            // With no match at this level, the search moves to the target's parent, so nearer
            // scopes win over farther ones.
            if (matches.Count == 0)
            {
                scopeItem = target.GetParent();
                continue;
            }

            // Recursing lets a chain resolve to its final node: if A matches B and B in turn
            // matches C, A resolves to C, and B caches C along the way.
            return matches[0].ResolveAliasTarget();
        }
    }

    #endregion
}
