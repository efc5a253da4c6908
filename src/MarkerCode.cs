/*
 * Wraps a row number that the constructor checks with RangeValidator.IsValidRowNumber. It converts
 * to PackedCode2 with tag 48 and to a Token2 whose kind bits are 0x30000000. The explicit
 * conversions back first check the tag or token kind, throwing through ErrorThrower on a mismatch,
 * and then run the row check again.
 */
#nullable enable
using System;

internal readonly struct MarkerCode : IEquatable<MarkerCode>
{
    private readonly int value;

    private MarkerCode(int value)
    {
        if (!RangeValidator.IsValidRowNumber(value))
            ErrorThrower.ThrowBadImageToken(ErrorCode.Marker, value);
        this.value = value;
    }

    internal static MarkerCode Create(int value) => new MarkerCode(value);

    public static implicit operator PackedCode2(MarkerCode code) => new PackedCode2(48, code.value);

    /// <summary>
    /// The row is OR-ed into the low bits, so row 5 becomes token 0x30000005.
    /// </summary>
    public static implicit operator Token2(MarkerCode code) => new Token2((uint)(0x30000000 | code.value));

    public static explicit operator MarkerCode(PackedCode2 code)
    {
        if (code.GetTag() != 48)
            ErrorThrower.ThrowInvalidCast();
        return new MarkerCode(code.GetValue());
    }

    public static explicit operator MarkerCode(Token2 token)
    {
        if (token.GetKind() != 0x30000000u)
            ErrorThrower.ThrowInvalidCast();
        // The row number taken from the token still goes through the constructor's validation, so
        // a token of the right kind can still throw.
        return new MarkerCode(token.GetRowNumber());
    }

    /// <summary>
    /// This can only be true if IsValidRowNumber accepts zero.
    /// </summary>
    public bool IsZero() => RawValue() == 0;

    internal int RawValue() => value;

    public static bool operator ==(MarkerCode left, MarkerCode right) => left.value == right.value;

    public static bool operator !=(MarkerCode left, MarkerCode right) => !(left.value == right.value);

    public override bool Equals(object? obj) => obj is MarkerCode other && other.value == value;

    public bool Equals(MarkerCode other) => value == other.value;

    public override int GetHashCode() => value.GetHashCode();
}
