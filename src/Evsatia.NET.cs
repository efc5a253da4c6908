/*
 * Wraps reflection objects for events and assemblies in descriptor types that resolve related
 * methods, types and modules through the shared Context, and adds small helpers for lists, bit
 * masks, array shapes and XML attributes. Several members cache results on first use: static
 * delegate fields, an assembly name, and a trust flag that is computed under a lock.
 * ArrayTypeDescriptor is an immutable value type with value equality over kind, rank and a bounded
 * flag. ToString turns it into text.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Talrono.FX.Threading;

internal sealed partial class EventMemberSource : EventMemberBase<EventInfo>, EventDescriptor, IMemberSource, ExpressionNode, IDocumentItem, IAttributeSource
{
    /// <summary>
    /// The enumerator is seeded with -2 and given this instance as Owner, and it yields the
    /// members.
    /// </summary>
    protected override IEnumerable<MemberInfo> GetMemberInfos()
    {
        return new EventMemberEnumerator(-2)
        {
            Owner = this
        };
    }

    public override bool HasSubscribers()
    {
        // Yields true when at least one argument matches, and false when Arguments is empty. The
        // delegate is built once from the shared Instance and stored in a static field, so later
        // calls reuse it.
        return Enumerable.Any<ArgumentItem>(this.Arguments, PredicateCache.Predicate ?? (PredicateCache.Predicate = PredicateCache.Instance.Matches));
    }

    public Candidate? GetAddMethodInfo()
    {
        // The accessor comes straight from reflection and goes through Context.WrapMethod, so the
        // result is nullable.
        return this.Context.WrapMethod(this.Target.AddMethod);
    }

    public Candidate? GetRemoveMethodInfo()
    {
        return this.Context.WrapMethod(this.Target.RemoveMethod);
    }

    public Candidate? GetRaiseMethodInfo()
    {
        // EventInfo.RaiseMethod is null for events without a raise accessor, and that null is
        // passed to WrapMethod as is.
        return this.Context.WrapMethod(this.Target.RaiseMethod);
    }

    public Element5 GetHandlerType()
    {
        return this.Context.WrapType(this.Target.EventHandlerType);
    }

    [Serializable]
    private sealed partial class PredicateCache
    {
        /// <summary>
        /// Filled lazily without synchronization, so concurrent first calls may each build a
        /// delegate and the last write is kept.
        /// </summary>
        public static Func<ArgumentItem, bool>? Predicate;
        public static readonly PredicateCache Instance = new PredicateCache();
    }
}

internal static class EnumerableExtensions2
{
    /// <summary>
    /// Returns the same object when it already implements IList, so changes made through the result
    /// affect the source; any other sequence is copied into a new List. A null argument fails
    /// inside ToList.
    /// </summary>
    public static IList<T> AsList<T>(this IEnumerable<T> a)
    {
        IList<T>? list = a as IList<T>;
        if (list == null)
            return a.ToList<T>();
        return list;
    }
}

internal static class MaskExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ArgumentKind MaskLowBits(this ArgumentKind a)
    {
        // Keeps only the lowest three bits, so the result lies in 0..7; for example 13 (0b1101)
        // becomes 5 (0b101).
        return (ArgumentKind)((int)a & 7);
    }
}

[System.ComponentModel.ImmutableObject(true)]
internal readonly struct ArrayTypeDescriptor : IEquatable<ArrayTypeDescriptor>
{
    private readonly ArrayKind kind;
    private readonly int rank;
    /// <summary>
    /// Set only through Create, so the shared vector and scalar values are never bounded.
    /// </summary>
    private readonly bool isBounded;
    /// <summary>
    /// Rank becomes 1 only for the Array kind, so the Vector and Scalar instances built below keep
    /// rank 0. Because of this, a vector never equals Create(1, false).
    /// </summary>
    private ArrayTypeDescriptor(ArrayKind kind)
    {
        this.rank = 0;
        this.isBounded = false;
        this.kind = kind;
        if (kind != ArrayKind.Array)
            return;
        this.rank = 1;
    }
    private ArrayTypeDescriptor(int rank, bool qualified)
    {
        // Rejects ranks below 1, so an Array-kind value always has rank 1 or more.
        if (rank < 1)
            throw new ArgumentOutOfRangeException(StringTable4.GetString(-661679694), StringTable4.GetString(-661679537));
        this.kind = ArrayKind.Array;
        this.rank = rank;
        this.isBounded = qualified;
    }
    /// <summary>
    /// Shared instances returned by MakeVector and MakeScalar, so every call gives an equal value.
    /// </summary>
    private static readonly ArrayTypeDescriptor vector = new ArrayTypeDescriptor(ArrayKind.Vector);
    private static readonly ArrayTypeDescriptor scalar = new ArrayTypeDescriptor(ArrayKind.Scalar);
    public static ArrayTypeDescriptor MakeVector()
    {
        return ArrayTypeDescriptor.vector;
    }
    public static ArrayTypeDescriptor MakeScalar()
    {
        return ArrayTypeDescriptor.scalar;
    }
    public static ArrayTypeDescriptor Create(int rank, bool qualified)
    {
        return new ArrayTypeDescriptor(rank, qualified);
    }
    public ArrayKind GetKind()
    {
        return this.kind;
    }
    public int GetRank()
    {
        return this.rank;
    }
    public bool IsBounded()
    {
        return this.isBounded;
    }
    public override string ToString()
    {
        switch (this.GetKind())
        {
            case ArrayKind.Scalar:
                return StringTable4.GetString(-662457758);
            case ArrayKind.Vector:
                return StringTable4.GetString(-662457750);
            case ArrayKind.Array:
                return ArrayTypeDescriptor.FormatRankSpecifier(this.GetRank(), this.IsBounded());
            // Reached only for a kind outside the three handled cases.
            default:
                return string.Empty;
        }
    }
    public static bool operator ==(ArrayTypeDescriptor a, ArrayTypeDescriptor b)
    {
        return a.Equals(b);
    }
    public static bool operator !=(ArrayTypeDescriptor a, ArrayTypeDescriptor b)
    {
        return !a.Equals(b);
    }
    /// <summary>
    /// Compares kind, rank and bounded flag in turn, so Create(2, true) and Create(2, false) are
    /// unequal.
    /// </summary>
    public bool Equals(ArrayTypeDescriptor other)
    {
        if (this.GetKind() != other.GetKind())
            return false;
        if (this.GetRank() != other.GetRank())
            return false;
        return this.IsBounded() == other.IsBounded();
    }
    public override bool Equals([NotNullWhen(true)] object? obj)
    {
        if (obj is ArrayTypeDescriptor other)
            return this.Equals(other);
        return false;
    }
    public override int GetHashCode()
    {
        // Hashes the same three fields that Equals compares, keeping hashing consistent with
        // equality.
        return HashCode.Combine<ArrayKind, int, bool>(this.GetKind(), this.GetRank(), this.IsBounded());
    }
    /// <summary>
    /// Rank 1 picks one of two fixed strings depending on qualified. Any other rank produces
    /// brackets with rank - 1 commas, and qualified is ignored, so rank 3 gives "[,,]". The
    /// capacity rank + 1 matches the output length exactly.
    /// </summary>
    internal static string FormatRankSpecifier(int rank, bool qualified)
    {
        if (rank == 1)
        {
            if (!qualified)
                return StringTable4.GetString(-662457734);
            return StringTable4.GetString(-662023575);
        }
        StringBuilder builder = new StringBuilder(rank + 1);
        builder.Append('[');
        for (int i = 1; i < rank; i++)
            builder.Append(',');
        builder.Append(']');
        return builder.ToString();
    }
}

internal static class XmlReaderExtensions
{
    public static string GetRequiredAttribute(this XmlReader reader, string name)
    {
        // GetAttribute yields null only when the attribute is absent, so an attribute with an
        // empty value is returned rather than rejected.
        string? attribute = reader.GetAttribute(name);
        if (attribute == null)
            throw new XmlException(StringTable4.GetString(-661675362) + name + StringTable4.GetString(-661675333));
        return attribute;
    }
}

internal sealed partial class DefinitionKey : NamedDescriptor, IEquatable<DefinitionKey>
{
    protected override Type RuntimeType
    {
        get
        {
            return typeof(DefinitionKey);
        }
    }
    public override string ToString()
    {
        return base.ToString();
    }
    /// <summary>
    /// Returns false without appending anything, so this type adds no extra details.
    /// </summary>
    protected override bool AppendDetails(StringBuilder a)
    {
        return false;
    }
    public static bool operator !=(DefinitionKey? a, DefinitionKey? b)
    {
        return !(a == b);
    }
    /// <summary>
    /// Identical references, including two nulls, count as equal. A null left side with a non-null
    /// right side is unequal, and every other case goes to Equals(DefinitionKey).
    /// </summary>
    public static bool operator ==(DefinitionKey? a, DefinitionKey? b)
    {
        if ((object?) a == (object?) b)
            return true;
        if ((object?) a == null)
            return false;
        return a.Equals(b);
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public override bool Equals(object? obj)
    {
        // An object that is not a DefinitionKey arrives at the typed overload as null.
        return this.Equals(obj as DefinitionKey);
    }
    public sealed override bool Equals(NamedDescriptor? other)
    {
        // Sealed so every NamedDescriptor comparison takes the same typed path as Equals(object).
        return this.Equals(other as DefinitionKey);
    }
    public bool Equals(DefinitionKey? other)
    {
        if ((object) this == (object?) other)
            return true;
        // Only the reference shortcut is added here; the field comparison is left to the base
        // class.
        return base.Equals((NamedDescriptor?) other);
    }
    public override NamedDescriptor GetDescriptorType()
    {
        // Each call constructs a new DefinitionKey from this instance.
        return new DefinitionKey(this);
    }
}

/// <summary>
/// Each member forwards to the object returned by GetInner. They are virtual so subclasses can
/// replace single accessors.
/// </summary>
internal class ReflectionProxy : MirrorProxyBase<MirrorProperty>, MirrorProperty, IMemberSource, ExpressionNode, IDocumentItem, IAttributeSource
{
    public virtual Candidate? AddAccessor
    {
        get
        {
            return this.GetInner().AddAccessor;
        }
    }
    public virtual Candidate? RemoveAccessor
    {
        get
        {
            return this.GetInner().RemoveAccessor;
        }
    }
    public virtual Element5 HandlerType
    {
        get
        {
            return this.GetInner().HandlerType;
        }
    }
    public virtual IEnumerable<ArgumentItem> Attributes
    {
        get
        {
            // The cast picks the Attributes member declared by IMemberSource on the inner object.
            return ((IMemberSource) this.GetInner()).Attributes;
        }
    }
}

internal sealed partial class AssemblyProxy : AttributeReader<Assembly>, AssemblyDescriptor, IAttributeSource
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private AssemblyInfo? name;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool? isFullyTrusted;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private object? syncRoot;
    protected override IEnumerable<CustomAttributeData> LoadAttributes()
    {
        // CustomAttributeData describes attributes without constructing the attribute instances.
        return this.Target.GetCustomAttributesData();
    }
    public AssemblyInfo GetName()
    {
        // Cached on first use without a lock, so concurrent first calls may each create an
        // identity.
        return this.name ?? (this.name = new AssemblyIdentity4(this.Target.GetName()));
    }
    public override string ToString()
    {
        return this.GetName().ToString();
    }
    public ModuleDescriptor GetManifestModule()
    {
        return this.Context.WrapModule(this.Target.ManifestModule);
    }
    public Candidate? EntryPointMethod
    {
        get
        {
            return this.Context.WrapMethod(this.Target.EntryPoint);
        }
    }
    public IEnumerable<Element5> GetDefinedTypes()
    {
        return Enumerable.Select<TypeInfo, Element5>(this.Target.DefinedTypes, this.WrapDefinedType);
    }
    public IEnumerable<AssemblyInfo> GetReferencedAssemblies()
    {
        // Each referenced name from ResourceLoader is mapped to an identity through a delegate
        // cached in a static field, filled in the same lazy way as the event predicate.
        return Enumerable.Select<AssemblyName, AssemblyIdentity4>(ResourceLoader.GetReferencedAssemblies(this.Target), SelectorCache.AssemblyNameSelector ?? (SelectorCache.AssemblyNameSelector = SelectorCache.Instance.CreateIdentity));
    }
    public bool IsFullyTrusted()
    {
        bool result;
        // Checking and computing inside the lock means ComputeIsFullyTrusted runs once per
        // instance. If it throws, nothing is stored and the next call tries again.
        lock (this.GetSyncRoot())
        {
            // Reads false by default; the value is replaced below when no result is cached yet.
            result = this.isFullyTrusted.GetValueOrDefault();
            if (!this.isFullyTrusted.HasValue)
            {
                bool flag = this.ComputeIsFullyTrusted();
                this.isFullyTrusted = flag;
                result = flag;
            }
        }
        return result;
    }
    private object GetSyncRoot()
    {
        // The lock object is created on first use instead of in a constructor.
        return LazyInitializerEx.EnsureInitialized(ref this.syncRoot);
    }
    private Element5 WrapDefinedType(TypeInfo t)
    {
        return this.Context.WrapType(t);
    }
    [Serializable]
    private sealed partial class SelectorCache
    {
        public static Func<AssemblyName, AssemblyIdentity4>? AssemblyNameSelector;
        public static readonly SelectorCache Instance = new SelectorCache();
    }
}
