/*
 * Holds small metadata helpers that mostly wrap plain values. ValueSlot is a four-field record
 * with settable members, value equality, cloning and deconstruction. Handle and StatusCode2 wrap
 * an int row number and convert it to and from tagged codes and tokens, rejecting mismatched tags.
 * SlotRef keeps a reader and a row number and reads each part lazily from the reader's tables.
 * Utf8Bytes decodes UTF-8 with an optional prefix through a pooled buffer. SignatureTypeProvider
 * answers signature-decoding callbacks with TypeKey values, tracking a byte size where layout or
 * primitive kind gives one and an unknown key otherwise.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Immutable slot record holding a key, its flags, the owning key and the entry options.
/// Provides value equality, cloning and deconstruction.
/// </summary>
internal sealed class ValueSlot : IEquatable<ValueSlot>
{
    private CacheKey key;
    private uint flags;
    private CacheKey owner;
    private EntryOptions info;

    public ValueSlot(CacheKey key, uint flags, CacheKey owner, EntryOptions info)
    {
        this.key = key;
        this.flags = flags;
        this.owner = owner;
        this.info = info;
    }

    /// <summary>
    /// Copy constructor used only by Clone; it assigns each of the four fields from the original as
    /// they stand.
    /// </summary>
    private ValueSlot(ValueSlot original)
    {
        key = original.key;
        flags = original.flags;
        owner = original.owner;
        info = original.info;
    }

    /// <summary>
    /// Always typeof(ValueSlot), so it is constant for this sealed class; it still feeds both
    /// Equals and GetHashCode.
    /// </summary>
    private Type ExactType
    {
        get { return typeof(ValueSlot); }
    }

    public CacheKey GetKey()
    {
        return key;
    }

    public void SetKey(CacheKey value)
    {
        key = value;
    }

    public uint GetFlags()
    {
        return flags;
    }

    public void SetFlags(uint value)
    {
        flags = value;
    }

    public CacheKey GetOwner()
    {
        return owner;
    }

    public void SetOwner(CacheKey value)
    {
        owner = value;
    }

    public EntryOptions GetInfo()
    {
        return info;
    }

    public void SetInfo(EntryOptions value)
    {
        info = value;
    }

    /// <summary>
    /// Returns a String representation.
    /// </summary>
    public override string ToString()
    {
        return base.ToString();
    }

    /// <summary>
    /// Writes the key, flags, owner and info in that order, each preceded by a label from
    /// StringTable4. EnsureSufficientExecutionStack throws InsufficientExecutionStackException if
    /// the stack is nearly exhausted, before the member ToString calls run. The result is always
    /// true.
    /// </summary>
    private bool AppendMembers(StringBuilder builder)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable4.GetString(-662155697));
        builder.Append(GetKey().ToString());
        builder.Append(StringTable4.GetString(-662164808));
        builder.Append(GetFlags().ToString());
        builder.Append(StringTable4.GetString(-662155689));
        builder.Append(GetOwner().ToString());
        builder.Append(StringTable4.GetString(-662155655));
        builder.Append(GetInfo().ToString());
        return true;
    }

    public static bool operator !=(ValueSlot left, ValueSlot right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Two references to the same object, or two nulls, are equal. A null left with a non-null
    /// right is unequal. Otherwise Equals decides, and it handles a null right.
    /// </summary>
    public static bool operator ==(ValueSlot left, ValueSlot right)
    {
        if ((object)left == (object)right)
            return true;
        if ((object)left == null)
            return false;
        return left.Equals(right);
    }

    /// <summary>
    /// Folds ExactType and the four fields in a fixed order, multiplying by -1521134295 after each
    /// step. Slots that Equals treats as equal use the same comparers on the same values, so they
    /// hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = EqualityComparer<Type>.Default.GetHashCode(ExactType) * -1521134295;
        hash = (hash + EqualityComparer<CacheKey>.Default.GetHashCode(key)) * -1521134295;
        hash = (hash + EqualityComparer<uint>.Default.GetHashCode(flags)) * -1521134295;
        hash = (hash + EqualityComparer<CacheKey>.Default.GetHashCode(owner)) * -1521134295;
        return hash + EqualityComparer<EntryOptions>.Default.GetHashCode(info);
    }

    /// <summary>
    /// A non-ValueSlot argument becomes null through the 'as' cast, and Equals(ValueSlot) then
    /// returns false.
    /// </summary>
    public override bool Equals(object obj)
    {
        return Equals(obj as ValueSlot);
    }

    public bool Equals(ValueSlot other)
    {
        if ((object)this == (object)other)
            return true;
        if ((object)other == null)
            return false;
        // Each member is compared with its default EqualityComparer, so the key, owner and info
        // use their own Equals overrides.
        return ExactType == other.ExactType
            && EqualityComparer<CacheKey>.Default.Equals(key, other.key)
            && EqualityComparer<uint>.Default.Equals(flags, other.flags)
            && EqualityComparer<CacheKey>.Default.Equals(owner, other.owner)
            && EqualityComparer<EntryOptions>.Default.Equals(info, other.info);
    }

    public ValueSlot Clone()
    {
        return new ValueSlot(this);
    }

    /// <summary>
    /// Lets callers write var (k, f, o, i) = slot; each out value comes from the matching getter.
    /// </summary>
    public void Deconstruct(out CacheKey key, out uint flags, out CacheKey owner, out EntryOptions info)
    {
        key = GetKey();
        flags = GetFlags();
        owner = GetOwner();
        info = GetInfo();
    }
}

/// <summary>
/// Row handle that converts to and from a <see cref="GuidRef"/>.
/// </summary>
internal readonly struct Handle : IEquatable<Handle>
{
    private readonly int value;

    private Handle(int value)
    {
        this.value = value;
    }

    internal static Handle FromInt(int value)
    {
        return new Handle(value);
    }

    /// <summary>
    /// Widening to GuidRef always succeeds because every row number maps to a reference.
    /// </summary>
    public static implicit operator GuidRef(Handle handle)
    {
        return GuidRef.FromRowNumber(handle.value);
    }

    /// <summary>
    /// A virtual reference carries no row number, so the cast is refused through
    /// ErrorThrower.ThrowInvalidCast before GetRowNumber is read.
    /// </summary>
    public static explicit operator Handle(GuidRef reference)
    {
        if (reference.IsVirtual())
        {
            ErrorThrower.ThrowInvalidCast();
        }
        return FromInt(reference.GetRowNumber());
    }

    public bool IsZero()
    {
        return value == 0;
    }

    public override bool Equals(object obj)
    {
        if (!(obj is Handle))
            return false;
        return Equals((Handle)obj);
    }

    public bool Equals(Handle other)
    {
        return value == other.value;
    }

    /// <summary>
    /// The hash is the row number itself, which is consistent with Equals comparing only that
    /// value.
    /// </summary>
    public override int GetHashCode()
    {
        return value;
    }

    public static bool operator ==(Handle left, Handle right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(Handle left, Handle right)
    {
        return !left.Equals(right);
    }
}

/// <summary>
/// Reference to a metadata row of an assembly, resolving its parts through the reader's tables.
/// </summary>
internal readonly struct SlotRef
{
    private readonly AssemblyReader reader;
    private readonly int rowNumber;

    /// <summary>
    /// Only the int value of the handle is stored; GetHandle rebuilds the StatusCode3 on each
    /// access.
    /// </summary>
    internal SlotRef(AssemblyReader reader, StatusCode3 handle)
    {
        this.reader = reader;
        rowNumber = handle.GetValue();
    }

    private StatusCode3 GetHandle()
    {
        return StatusCode3.Of(rowNumber);
    }

    /// <summary>
    /// Reads the second column of FieldTable for this row. GetReference and GetPair both build on
    /// this value.
    /// </summary>
    public GuidRef ToResult()
    {
        return reader.FieldTable.ReadSecond(GetHandle());
    }

    public MarkerCode GetDescriptor()
    {
        return reader.FieldTable.ReadFirst(GetHandle());
    }

    /// <summary>
    /// A nil reference yields default(MemberDescriptor). Otherwise the blob is opened and only the
    /// compressed integer at its start is read and wrapped.
    /// </summary>
    public MemberDescriptor GetReference()
    {
        if (ToResult().IsNil())
        {
            return default(MemberDescriptor);
        }
        {
            BlobReader blob = reader.GetBlobReader(ToResult());
            return MemberDescriptor.FromValue(ByteReaderExtensions.ReadCompressedInt(ref blob));
        }
    }

    /// <summary>
    /// Pairs the IndexTable segment addressed by ToResult with this row's FieldTable descriptor.
    /// </summary>
    public Pair2 GetPair()
    {
        ByteSegment2 segment = reader.IndexTable.GetSegment(ToResult());
        return new Pair2(segment, GetDescriptor());
    }

    /// <summary>
    /// Uses the raw row number directly rather than the rebuilt handle.
    /// </summary>
    public Address GetSlot()
    {
        return reader.RegistryTable.GetAddress(rowNumber);
    }
}

/// <summary>
/// Decodes UTF-8 bytes, optionally preceded by a prefix.
/// </summary>
internal static class Utf8Bytes
{
    /// <summary>
    /// A non-empty prefix always goes to DecodeWithPrefix. Without one, an empty array
    /// short-circuits to string.Empty and any other array is decoded whole.
    /// </summary>
    public static string DecodeUtf8(byte[] bytes, ReadOnlySpan<byte> prefix)
    {
        if (!prefix.IsEmpty)
        {
            return DecodeWithPrefix(bytes, prefix);
        }
        if (bytes.Length == 0)
        {
            return string.Empty;
        }
        return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
    }

    private static string DecodeWithPrefix(byte[] bytes, ReadOnlySpan<byte> prefix)
    {
        // The prefix and body are joined in one rented buffer. For example, a 3-byte prefix and 5
        // bytes give length 8.
        int length = bytes.Length + prefix.Length;
        if (length == 0)
        {
            return string.Empty;
        }
        ArrayPool<byte> pool = ArrayPool<byte>.Shared;
        // Rent may return a larger array, so only the first length bytes are decoded below.
        byte[] buffer = pool.Rent(length);
        try
        {
            prefix.CopyTo(buffer);
            // The body goes directly after the prefix, at offset prefix.Length.
            Buffer.BlockCopy(bytes, 0, buffer, prefix.Length, bytes.Length);
            return Encoding.UTF8.GetString(buffer, 0, length);
        }
        finally
        {
            // The buffer goes back to the pool even when decoding throws; false leaves its
            // contents uncleared.
            pool.Return(buffer, false);
        }
    }
}

/// <summary>
/// Validated handle whose code converts to and from packed codes and tokens.
/// </summary>
internal readonly struct StatusCode2 : IEquatable<StatusCode2>
{
    /// <summary>
    /// KindTag 55 is 0x37, the same value as the top byte of TokenTag, so both encodings share one
    /// tag.
    /// </summary>
    private const byte KindTag = 55;
    private const uint TokenTag = 0x37000000u;

    private readonly int value;

    /// <summary>
    /// Every construction path, including both explicit casts, passes through this range check. A
    /// failure is reported with ErrorCode.CustomDebugInformation.
    /// </summary>
    private StatusCode2(int value)
    {
        if (!RangeValidator.IsValidRowNumber(value))
        {
            ErrorThrower.ThrowHandleOutOfRange(ErrorCode.CustomDebugInformation, value);
        }
        this.value = value;
    }

    internal static StatusCode2 FromCode(int value)
    {
        return new StatusCode2(value);
    }

    public static implicit operator PackedCode2(StatusCode2 code)
    {
        return new PackedCode2(KindTag, code.value);
    }

    public static implicit operator Token2(StatusCode2 code)
    {
        // ORs the tag into the high byte with the value below it; for example, value 5 gives
        // 0x37000005.
        return new Token2(TokenTag | (uint)code.value);
    }

    /// <summary>
    /// A mismatched tag is refused first, and the payload is then range-checked again by the
    /// constructor.
    /// </summary>
    public static explicit operator StatusCode2(PackedCode2 code)
    {
        if (code.GetTag() != KindTag)
        {
            ErrorThrower.ThrowInvalidCast();
        }
        return new StatusCode2(code.GetPayload());
    }

    /// <summary>
    /// Only the type bits are compared with TokenTag; the row number is then validated by the
    /// constructor.
    /// </summary>
    public static explicit operator StatusCode2(Token2 token)
    {
        if (token.GetTypeBits() != TokenTag)
        {
            ErrorThrower.ThrowInvalidCast();
        }
        return new StatusCode2(token.GetRowNumber());
    }

    public bool IsZero()
    {
        return GetCode() == 0;
    }

    internal int GetCode()
    {
        return value;
    }

    public static bool operator ==(StatusCode2 left, StatusCode2 right)
    {
        return left.value == right.value;
    }

    public override bool Equals(object obj)
    {
        if (!(obj is StatusCode2))
            return false;
        return ((StatusCode2)obj).value == value;
    }

    public bool Equals(StatusCode2 other)
    {
        return value == other.value;
    }

    public override int GetHashCode()
    {
        return value.GetHashCode();
    }

    public static bool operator !=(StatusCode2 left, StatusCode2 right)
    {
        return !(left.value == right.value);
    }
}

/// <summary>
/// Signature type provider that works out the size of the types met in signatures.
/// </summary>
internal sealed partial class SignatureTypeProvider : ITypeMap<TypeKey, object>, IPrimitiveProvider<TypeKey>, IAttributeProvider<TypeKey>, ISignatureProvider<TypeKey>
{
    /// <summary>
    /// Used only by CreateTupleType, as the size it reports.
    /// </summary>
    private readonly int pointerSize;

    public SignatureTypeProvider(int pointerSize)
    {
        this.pointerSize = pointerSize;
    }

    /// <summary>
    /// The fallback result: no runtime Type and no known size.
    /// </summary>
    private static readonly TypeKey Unknown = new TypeKey((Type)null, default(int?));

    /// <summary>
    /// Lists the 18 element kinds that GetSize may size through GetPrimitiveType; any other kind
    /// leaves the size unknown.
    /// </summary>
    private static bool IsKnownPrimitive(ElementKind kind)
    {
        switch (kind)
        {
            case ElementKind.Boolean:
            case ElementKind.Byte:
            case ElementKind.Char:
            case ElementKind.Double:
            case ElementKind.Int16:
            case ElementKind.Int32:
            case ElementKind.Int64:
            case ElementKind.IntPtr:
            case ElementKind.Object:
            case ElementKind.SByte:
            case ElementKind.Single:
            case ElementKind.String:
            case ElementKind.TypedReference:
            case ElementKind.UInt16:
            case ElementKind.UInt32:
            case ElementKind.UInt64:
            case ElementKind.UIntPtr:
            case ElementKind.Void:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// rawTypeKind is ignored. The key never carries a Type, only the size GetSize finds, which may
    /// be null.
    /// </summary>
    public TypeKey GetClassType(AssemblyReader reader, TypeHandle handle, byte rawTypeKind = 0)
    {
        return new TypeKey((Type)null, GetSize(reader, handle));
    }

    /// <summary>
    /// An explicit layout size wins when present and non-zero. Otherwise the handle's element kind
    /// is resolved, and a non-zero known primitive gives the limit of its primitive key. For
    /// example, a layout size of 0 falls through to the kind check, and an unresolved kind returns
    /// null.
    /// </summary>
    private int? GetSize(AssemblyReader reader, TypeHandle handle)
    {
        Lookup3 lookup = reader.GetTypeLayout(handle);
        LayoutInfo2 layout;
        if (lookup.TryGetValue(out layout))
        {
            if (layout.GetSize() != 0)
            {
                return layout.GetSize();
            }
        }
        ElementKind kind = ElementTypeResolver.ResolveKind(handle, reader);
        if (kind != 0)
        {
            if (IsKnownPrimitive(kind))
            {
                return GetPrimitiveType(kind).GetLimit();
            }
        }
        return null;
    }

    /// <summary>
    /// Type references get no size, so DispatchSignature returns Unknown for them.
    /// </summary>
    public TypeKey GetFieldType(AssemblyReader reader, ValueKey handle, byte rawTypeKind = 0)
    {
        return Unknown;
    }

    /// <summary>
    /// With no element Type the result is Unknown. Otherwise the array Type is built and the size
    /// is dropped. MakePointer, MakeByRef and MakeArrayOfRank follow the same rule.
    /// </summary>
    public TypeKey MakeSZArray(TypeKey elementType)
    {
        if (elementType.GetKeyType() == null)
        {
            return Unknown;
        }
        return new TypeKey(elementType.GetKeyType().MakeArrayType(), default(int?));
    }

    public TypeKey MakePointer(TypeKey elementType)
    {
        if (elementType.GetKeyType() == null)
        {
            return Unknown;
        }
        return new TypeKey(elementType.GetKeyType().MakePointerType(), default(int?));
    }

    public TypeKey MakeByRef(TypeKey elementType)
    {
        if (elementType.GetKeyType() == null)
        {
            return Unknown;
        }
        return new TypeKey(elementType.GetKeyType().MakeByRefType(), default(int?));
    }

    public TypeKey GetGenericParameter(object context, int index)
    {
        return Unknown;
    }

    public TypeKey GetMethodGenericParameter(object context, int index)
    {
        return Unknown;
    }

    public TypeKey GetModifiedType(TypeKey elementType)
    {
        return Unknown;
    }

    public TypeKey MakeGenericInstance(TypeKey genericType, ImmutableArray<TypeKey> typeArguments)
    {
        return Unknown;
    }

    public TypeKey MakeArrayOfRank(TypeKey elementType, OffsetTable shape)
    {
        if (elementType.GetKeyType() == null)
        {
            return Unknown;
        }
        // shape.GetId() supplies the rank passed to MakeArrayType.
        return new TypeKey(elementType.GetKeyType().MakeArrayType(shape.GetId()), default(int?));
    }

    /// <summary>
    /// Routes by the token's kind to the matching handler. Any kind other than reference,
    /// definition or specification throws ArgumentOutOfRangeException.
    /// </summary>
    public TypeKey DispatchSignature(AssemblyReader reader, object context, Token2 token)
    {
        ErrorCode kind = token.GetKind();
        switch (kind)
        {
            case ErrorCode.TypeReference:
                return GetFieldType(reader, (ValueKey)token, 0);
            case ErrorCode.TypeDefinition:
                return GetClassType(reader, (TypeHandle)token, 0);
            case ErrorCode.TypeSpecification:
                return GetTypeFromSpecification(reader, context, (ZoneId)token, 0);
            default:
                throw new ArgumentOutOfRangeException(StringTable4.GetString(-662156370));
        }
    }

    /// <summary>
    /// Keeps the unmodified type's size but drops its Type; the modifier and isRequired play no
    /// part.
    /// </summary>
    public TypeKey WrapNullable(TypeKey modifier, TypeKey unmodifiedType, bool isRequired)
    {
        return new TypeKey((Type)null, unmodifiedType.GetLimit());
    }

    /// <summary>
    /// Reports pointerSize whatever the signature holds, with no runtime Type.
    /// </summary>
    public TypeKey CreateTupleType(Slice<TypeKey> signature)
    {
        return new TypeKey((Type)null, new int?(pointerSize));
    }
}
