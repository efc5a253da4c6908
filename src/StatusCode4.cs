/*
 * A typed handle for row numbers tagged 0x0E, and construction validates the row number. Implicit
 * conversions pack it either into a PackedCode2 with tag 0x0E or into a Token2 with 0x0E in the
 * top byte. Explicit conversions back check that tag before unpacking, so a handle from another
 * table cannot be reinterpreted. Equality compares only the row number.
 */
using System;

readonly struct StatusCode4
    : IEquatable<StatusCode4>
{
    readonly int _value;

    StatusCode4(int value)
    {
        // Row numbers that RangeValidator rejects are reported through ErrorThrower with
        // ErrorCode.DeclSecurity and the offending value.
        if (!RangeValidator.IsValidRowNumber(value))
            ErrorThrower.ThrowBadImageToken(ErrorCode.DeclSecurity, value);

        _value = value;
    }

    internal static StatusCode4 Create(int value) =>
        new(value);

    public static implicit operator PackedCode2(StatusCode4 handle) => new(0x0E, handle._value);

    /// <summary>
    /// The tag is ORed into the high byte, so row 5 becomes token 0x0E000005.
    /// </summary>
    public static implicit operator Token2(StatusCode4 handle) => new(0x0E000000u | (uint)handle._value);

    public static explicit operator StatusCode4(PackedCode2 code)
    {
        if (code.GetTag() != 0x0E)
            ErrorThrower.ThrowInvalidCast();

        return new(code.GetValue());
    }

    public static explicit operator StatusCode4(Token2 token)
    {
        // GetKind is compared with the full high-byte mask, so a token of any other kind throws
        // InvalidCast.
        if (token.GetKind() != 0x0E000000u)
            ErrorThrower.ThrowInvalidCast();

        return new(token.GetRowNumber());
    }

    public bool IsZero() => _value == 0;

    internal int RawValue() =>
        _value;

    public static bool operator ==(StatusCode4 left, StatusCode4 right) => left._value == right._value;
    public override bool Equals(object? obj) => obj is StatusCode4 other && other._value == _value;
    public bool Equals(StatusCode4 other) => _value == other._value;
    public override int GetHashCode() => _value.GetHashCode();
    public static bool operator !=(StatusCode4 left, StatusCode4 right) => left._value != right._value;
}
