/*
 * Reads and encodes compact binary metadata values. OperandReader splits a packed 32-bit word into
 * a 24-bit address and an 8-bit flag byte. When the flag byte is zero, each accessor reads the
 * stored record; otherwise a projected variant adjusts the result. TaggedValue and CheckedInt
 * validate integers and convert them to and from PackedCode2 and Token2. LicenseFeature gates a
 * module on a host feature check, TokenReader walks a token stream with one token of lookahead,
 * and DrawState holds plain drawing settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;

internal static class AlignmentExtensions
{
    /// <summary>
    /// (BitFlags)(-4) has every bit set except bits 0 and 1, so the result is true only when no
    /// higher bit is set: 3 gives true, 4 gives false, and 0 gives true.
    /// </summary>
    public static bool HasOnlyLowFlags(this BitFlags flags)
    {
        return (flags & (BitFlags)(-4)) == 0;
    }
}

/// <summary>
/// raw 0x0300002A decodes to index 42 with flags 3. A nonzero flag byte sends ToOperand,
/// ToReference, GetValue, ToFormat and ToModifiers to their projected variants; the remaining
/// accessors use only the address.
/// </summary>
internal readonly struct OperandReader
{
    private readonly AssemblyReader assembly;
    private readonly uint raw;

    internal OperandReader(AssemblyReader assembly, uint raw)
    {
        this.assembly = assembly;
        this.raw = raw;
    }

    private int GetIndex()
    {
        // Masking the low 24 bits keeps the index within 0..16,777,215, so the int cast can never
        // be negative.
        return (int)(raw & 0x00FFFFFFu);
    }

    private ValueFlags GetFlags()
    {
        return (ValueFlags)(byte)(raw >> 24);
    }

    private Address GetAddress()
    {
        return Address.FromIndex(GetIndex());
    }

    public Blob2 ToOperand()
    {
        if (GetFlags() != 0)
            return GetProjectedOperand();

        return assembly.Reader.GetOperand(GetAddress());
    }

    public GuidRef ToReference()
    {
        if (GetFlags() != 0)
            return GetProjectedReference();

        return assembly.Reader.GetReference(GetAddress());
    }

    /// <summary>
    /// The reference may come from the projected path. The blob reader is passed by ref, so Resolve
    /// advances this local copy while it decodes.
    /// </summary>
    public Slice<TType> ResolveType<TType, TGenericContext>(ITypeMap<TType, TGenericContext> typeMap, TGenericContext context)
    {
        var resolution = new GenericResolution<TType, TGenericContext>(typeMap, assembly, context);
        BlobReader blob = assembly.GetBlobReader(ToReference());
        return resolution.Resolve(ref blob);
    }

    public int GetValue()
    {
        if (GetFlags() != 0)
            return GetProjectedValue();

        return assembly.Reader.GetValue(GetAddress());
    }

    public Format ToFormat()
    {
        if (GetFlags() != 0)
            return GetProjectedFormat();

        return assembly.Reader.GetFormat(GetAddress());
    }

    public ImplementationFlags ToModifiers()
    {
        if (GetFlags() != 0)
            return GetProjectedModifiers();

        return assembly.Reader.GetImplementationFlags(GetAddress());
    }

    public TypeHandle GetSlot()
    {
        return assembly.GetTypeHandle(GetAddress());
    }

    public ColumnRange GetCursor()
    {
        return new ColumnRange(assembly, GetAddress());
    }

    public IndexRange2 GetFetchResult()
    {
        return assembly.Rows.GetRowRange(GetAddress());
    }

    /// <summary>
    /// The first lookup maps the address to an index. A zero index means no entry exists, and a
    /// default handle is returned instead of looking up index 0.
    /// </summary>
    public Handle3 GetHandle()
    {
        int index = assembly.Handles.Lookup(GetAddress());
        if (index == 0)
            return default(Handle3);

        return assembly.Handles.Lookup(index);
    }

    public SpanRange GetDescriptor()
    {
        return new SpanRange(assembly, (Token2)GetAddress());
    }

    public MemberRange GetRecord()
    {
        return new MemberRange(assembly, (Token2)GetAddress());
    }

    /// <summary>
    /// Only the Dispose kind gets a synthetic operand; every other kind falls through to the stored
    /// operand.
    /// </summary>
    private Blob2 GetProjectedOperand()
    {
        if ((GetFlags() & ValueFlags.KindMask) == ValueFlags.Dispose)
            return Blob2.Create(Blob2.OperandKind.Dispose);

        return assembly.Reader.GetOperand(GetAddress());
    }

    /// <summary>
    /// Each access change clears MemberAccessMask before ORing in the new value, because &amp;
    /// binds tighter than |. MarkPublic is applied after HiddenImplementation, so Public wins when
    /// both are present. HideBySig is added to every projected format.
    /// </summary>
    private Format GetProjectedFormat()
    {
        Format format = assembly.Reader.GetFormat(GetAddress());
        ValueFlags flags = GetFlags();
        if ((flags & ValueFlags.KindMask) == ValueFlags.HiddenImplementation)
            format = format & ~Format.MemberAccessMask | Format.Private;
        if ((flags & ValueFlags.MarkAbstract) != 0)
            format |= Format.Abstract;
        if ((flags & ValueFlags.MarkPublic) != 0)
            format = format & ~Format.MemberAccessMask | Format.Public;
        return format | Format.HideBySig;
    }

    /// <summary>
    /// Delegate adds only Runtime, the five listed kinds add Runtime and InternalCall, and any
    /// other kind leaves the stored flags unchanged.
    /// </summary>
    private ImplementationFlags GetProjectedModifiers()
    {
        ImplementationFlags flags = assembly.Reader.GetImplementationFlags(GetAddress());
        switch (GetFlags() & ValueFlags.KindMask)
        {
            case ValueFlags.Delegate:
                flags |= ImplementationFlags.Runtime;
                break;
            case ValueFlags.Other:
            case ValueFlags.Attribute:
            case ValueFlags.Interface:
            case ValueFlags.HiddenImplementation:
            case ValueFlags.Dispose:
                flags |= ImplementationFlags.Runtime | ImplementationFlags.InternalCall;
                break;
        }
        return flags;
    }

    private GuidRef GetProjectedReference()
    {
        return assembly.Reader.GetReference(GetAddress());
    }

    private int GetProjectedValue()
    {
        return 0;
    }
}

/// <summary>
/// FromUInt sets bit 31, while FromInt stores the bits as given. FromUInt(0) therefore yields
/// 0x80000000, which is not empty; only FromInt(0) is empty.
/// </summary>
internal readonly struct TaggedValue : IEquatable<TaggedValue>
{
    private readonly uint value;

    private TaggedValue(uint value)
    {
        this.value = value;
    }

    internal static TaggedValue FromInt(int value)
    {
        return new TaggedValue((uint)value);
    }

    internal static TaggedValue FromUInt(uint value)
    {
        if (!Bits.IsInRange(value))
            ErrorThrower.ThrowArgumentOutOfRange();

        return new TaggedValue(0x80000000u | value);
    }

    public static implicit operator PackedCode2(TaggedValue item)
    {
        // The shift moves bit 31 to bit 7, so the tag is 0x7C or 0xFC. For FromUInt(5), the value
        // 0x80000005 becomes tag 0xFC with payload 5.
        byte tag = (byte)((item.value & 0x80000000u) >> 24 | 0x7Cu);
        return new PackedCode2(tag, (int)item.value & 0x1FFFFFFF);
    }

    public static explicit operator TaggedValue(PackedCode2 code)
    {
        // The tag check ignores bit 7, which is then shifted back to bit 31, so both tag forms are
        // accepted.
        if ((code.GetTag() & 0x7F) != 0x7C)
            ErrorThrower.ThrowInvalidCast();

        return new TaggedValue((code.GetTag() & 0x80u) << 24 | (uint)code.GetValue());
    }

    public bool IsEmpty()
    {
        return value == 0u;
    }

    internal bool HasSignBit()
    {
        return (value & 0x80000000u) != 0u;
    }

    /// <summary>
    /// Only the low 29 bits count as payload; the marker bit is dropped.
    /// </summary>
    internal int GetPayload()
    {
        return (int)(value & 0x1FFFFFFFu);
    }

    internal bool IsPositive()
    {
        return !HasSignBit();
    }

    internal Blob2 ToOperand()
    {
        return Blob2.Create(GetPayload());
    }

    public override bool Equals(object obj)
    {
        if (obj is TaggedValue other)
            return Equals(other);
        return false;
    }

    public bool Equals(TaggedValue other)
    {
        return value == other.value;
    }

    /// <summary>
    /// The hash is the raw bits, consistent with Equals comparing the same field.
    /// </summary>
    public override int GetHashCode()
    {
        return (int)value;
    }

    public static bool operator ==(TaggedValue left, TaggedValue right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(TaggedValue left, TaggedValue right)
    {
        return !left.Equals(right);
    }
}

/// <summary>
/// Every construction path, including both explicit casts, goes through the constructor's
/// RangeValidator check. Tag 44 is 0x2C, the same number as the top byte of TokenTypeBits.
/// </summary>
internal readonly struct CheckedInt : IEquatable<CheckedInt>
{
    private const byte Tag = 44;
    private const uint TokenTypeBits = 0x2C000000u;

    private readonly int value;

    /// <summary>
    /// An out-of-range value is passed to ErrorThrower.ThrowOutOfRange with
    /// ErrorCode.GenericParamConstraint before the field is assigned.
    /// </summary>
    private CheckedInt(int value)
    {
        if (!RangeValidator.IsInRange(value))
            ErrorThrower.ThrowOutOfRange(ErrorCode.GenericParamConstraint, value);
        this.value = value;
    }

    internal static CheckedInt Create(int value)
    {
        return new CheckedInt(value);
    }

    public static implicit operator PackedCode2(CheckedInt item)
    {
        return new PackedCode2(Tag, item.value);
    }

    public static implicit operator Token2(CheckedInt item)
    {
        // The value is ORed under the fixed table bits, so value 7 becomes 0x2C000007.
        return new Token2(TokenTypeBits | (uint)item.value);
    }

    public static explicit operator CheckedInt(PackedCode2 code)
    {
        if (code.GetTag() != Tag)
            ErrorThrower.ThrowInvalidCast();

        return new CheckedInt(code.GetPayload());
    }

    public static explicit operator CheckedInt(Token2 token)
    {
        // The table bits must match exactly; the row is then range-checked again by the
        // constructor.
        if (token.GetTableBits() != TokenTypeBits)
            ErrorThrower.ThrowInvalidCast();

        return new CheckedInt(token.GetRow());
    }

    public bool IsZero()
    {
        return GetValue() == 0;
    }

    internal int GetValue()
    {
        return value;
    }

    public static bool operator ==(CheckedInt left, CheckedInt right)
    {
        return left.value == right.value;
    }

    public override bool Equals(object obj)
    {
        if (obj is CheckedInt other)
            return other.value == value;
        return false;
    }

    public bool Equals(CheckedInt other)
    {
        return value == other.value;
    }

    public override int GetHashCode()
    {
        return value.GetHashCode();
    }

    public static bool operator !=(CheckedInt left, CheckedInt right)
    {
        return left.value != right.value;
    }
}

/// <summary>
/// featureAvailable caches only a positive result, so a failed check asks the host again on every
/// call. dependencyHost must be filled by composition before IsRequired or IsEnabled runs. The Lazy
/// defers creating the host until the first .Value access.
/// </summary>
internal sealed class LicenseFeature : ModuleBase
{
    private bool featureAvailable;

    [Import]
    private Lazy<IDependencyHost> dependencyHost;

    public override bool IsRequired()
    {
        // The result is discarded; the call only primes the cache, and the module always reports
        // itself required.
        IsFeatureAvailable();
        return true;
    }

    public override bool IsEnabled()
    {
        return IsFeatureAvailable();
    }

    private bool IsFeatureAvailable()
    {
        if (featureAvailable)
            return true;

        if (dependencyHost.Value.HasFeature(StringTable4.Get(-661935476)))
        {
            featureAvailable = true;
            return true;
        }

        return false;
    }

    public override IEnumerable<CacheItem> GetRulesFor(int stage)
    {
        // Every stage except 3000 gets null rather than an empty sequence; stage 3000 gets one
        // export bound to the imported host.
        if (stage != 3000)
            return null;

        var export = new ExportDefinition3();
        export.Bind(dependencyHost);
        return new[] { export };
    }
}

/// <summary>
/// The constructor advances once so that Current is valid before the first query.
/// </summary>
internal sealed class TokenReader
{
    private readonly TokenSource source;
    private bool atEnd;

    public TokenReader(TokenSource source)
    {
        this.source = source;
        Advance();
    }

    public TokenSource GetSource()
    {
        return source;
    }

    private void Advance()
    {
        atEnd = !source.MoveNext();
    }

    public bool IsOfType<T>() where T : Element4
    {
        // Every type test throws EndOfStreamException once the source is exhausted, so Read, Peek
        // and SkipBlock all fail at the end rather than returning default.
        EnsureNotAtEnd();
        return (object)source.Current is T;
    }

    public T Read<T>() where T : Element4
    {
        // On a type mismatch, Read returns default and does not advance, so the caller can try
        // another type on the same token.
        if (!IsOfType<T>())
            return default(T);

        T item = (T)(object)source.Current;
        Advance();
        return item;
    }

    public T Peek<T>() where T : Element4
    {
        if (!IsOfType<T>())
            return default(T);

        return (T)(object)source.Current;
    }

    /// <summary>
    /// Opening kinds add one and closing kinds subtract one. The loop always consumes at least one
    /// token. Starting on an opener, it consumes through the matching closer. Starting on any other
    /// token, it consumes just that token, because depth ends at 0 or -1. A stream that ends before
    /// the block balances throws EndOfStreamException.
    /// </summary>
    public void SkipBlock()
    {
        int depth = 0;
        do
        {
            if (IsOfType<Widget>() || IsOfType<Gadget>() || IsOfType<Gizmo>() || IsOfType<TypedEntry>())
                depth++;
            else if (IsOfType<UndefinedValue>() || IsOfType<FallbackMarker>() || IsOfType<Gear>() || IsOfType<FlaggedEntry>())
                depth--;
            Advance();
        }
        while (depth > 0);
    }

    private void EnsureNotAtEnd()
    {
        if (atEnd)
            throw new EndOfStreamException();
    }
}

/// <summary>
/// Each setter stores the passed reference without validation, so arrays are shared with the
/// caller.
/// </summary>
internal sealed class DrawState : ResourceNode
{
    private DependencyGroup brush;
    private Vector3Data shader;
    private float opacity;
    private ColorRecord matrix;
    private ChartElement[] segments;
    private GroupNode pass;
    private GroupNode secondPass;
    private float[] weights;
    private Vector3Data[] shaderList;
    private float[] offsets;

    public DependencyGroup GetBrush()
    {
        return brush;
    }

    public void SetBrush(DependencyGroup value)
    {
        brush = value;
    }

    public Vector3Data GetShader()
    {
        return shader;
    }

    public void SetShader(Vector3Data value)
    {
        shader = value;
    }

    public float GetOpacity()
    {
        return opacity;
    }

    public void SetOpacity(float value)
    {
        opacity = value;
    }

    public ColorRecord GetMatrix()
    {
        return matrix;
    }

    public void SetMatrix(ColorRecord value)
    {
        matrix = value;
    }

    public ChartElement[] GetSegments()
    {
        return segments;
    }

    public void SetSegments(ChartElement[] value)
    {
        segments = value;
    }

    public GroupNode GetPass()
    {
        return pass;
    }

    public void SetPass(GroupNode value)
    {
        pass = value;
    }

    public GroupNode GetSecondPass()
    {
        return secondPass;
    }

    public void SetSecondPass(GroupNode value)
    {
        secondPass = value;
    }

    public float[] GetWeights()
    {
        return weights;
    }

    public void SetWeights(float[] value)
    {
        weights = value;
    }

    public Vector3Data[] GetShaderList()
    {
        return shaderList;
    }

    public void SetShaderList(Vector3Data[] value)
    {
        shaderList = value;
    }

    public float[] GetOffsets()
    {
        return offsets;
    }

    public void SetOffsets(float[] value)
    {
        offsets = value;
    }
}
