/*
 * A typed handle for row numbers tagged 0x27, and construction validates the row number. Implicit
 * conversions pack it either into a PackedCode2 with tag 0x27 or into a Token2 with 0x27 in the
 * top byte. Explicit conversions back check that tag first and throw InvalidCast on a mismatch.
 * Equality and hashing use only the row number.
 */
using System;

readonly struct TypeCode3
    : IEquatable<TypeCode3>
{
    readonly int _value;

    TypeCode3(int value)
    {
        // Row numbers that RangeValidator rejects are reported with ErrorCode.ManifestResource and
        // the offending value.
        if (!RangeValidator.IsValidRowNumber(value))
            ErrorThrower.ThrowBadImageToken(ErrorCode.ManifestResource, value);

        _value = value;
    }

    internal static TypeCode3 Create(int value) =>
        new(value);

    public static implicit operator PackedCode2(TypeCode3 handle) => new(0x27, handle._value);

    /// <summary>
    /// The tag is ORed into the high byte, so row 3 becomes token 0x27000003.
    /// </summary>
    public static implicit operator Token2(TypeCode3 handle) => new(0x27000000u | (uint)handle._value);

    public static explicit operator TypeCode3(PackedCode2 code)
    {
        if (code.GetTag() != 0x27)
            ErrorThrower.ThrowInvalidCast();

        return new(code.GetValue());
    }

    public static explicit operator TypeCode3(Token2 token)
    {
        // The unpacked row number goes back through the constructor, so it is validated again.
        if (token.GetKind() != 0x27000000u)
            ErrorThrower.ThrowInvalidCast();

        return new(token.GetRowNumber());
    }

    public bool IsZero() => RawValue() == 0;

    internal int RawValue() =>
        _value;

    public static bool operator ==(TypeCode3 left, TypeCode3 right) => left._value == right._value;
    public override bool Equals(object? obj) => obj is TypeCode3 other && other._value == _value;
    public bool Equals(TypeCode3 other) => _value == other._value;
    public override int GetHashCode() => _value.GetHashCode();
    public static bool operator !=(TypeCode3 left, TypeCode3 right) => left._value != right._value;
}
