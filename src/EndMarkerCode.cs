/*
 * Wraps an int as a typed code. It converts implicitly to PackedCode2 with tag 112, and converting
 * back is explicit and throws through ErrorThrower on any other tag. Unlike MarkerCode, it accepts
 * any value, including zero, which IsEmpty reports. Equality and hashing use the int alone.
 */
#nullable enable
using System;

internal readonly struct EndMarkerCode : IEquatable<EndMarkerCode>
{
    private readonly int value;

    private EndMarkerCode(int value)
    {
        this.value = value;
    }

    internal static EndMarkerCode Create(int value) => new EndMarkerCode(value);

    public static implicit operator PackedCode2(EndMarkerCode code) => new PackedCode2(112, code.value);

    public static explicit operator EndMarkerCode(PackedCode2 code)
    {
        if (code.GetTag() != 112)
            ErrorThrower.ThrowInvalidCast();
        // The payload is not range-checked here, so any value round-trips unchanged.
        return new EndMarkerCode(code.GetValue());
    }

    public bool IsEmpty() => value == 0;

    internal int RawValue() => value;

    public static bool operator ==(EndMarkerCode left, EndMarkerCode right) => left.value == right.value;

    public static bool operator !=(EndMarkerCode left, EndMarkerCode right) => !(left.value == right.value);

    public override bool Equals(object? obj) => obj is EndMarkerCode other && other.value == value;

    public bool Equals(EndMarkerCode other) => value == other.value;

    public override int GetHashCode() => value.GetHashCode();
}
