/*
 * Immutable value made of an origin handle, a start and four more ints. Equality and hashing use
 * all six fields, and a sentinel in the primary field marks a default value.
 */
using System;

struct AssemblyIdentity3
{
    /// <summary>
    /// The short constructor puts this in both primary and secondary, and IsDefault tests for it.
    /// </summary>
    const int DefaultValue = 0xFEEFEE;

    readonly PackedHandle m_Origin;
    readonly int m_Start;
    readonly int m_Primary;
    readonly int m_Secondary;
    readonly int m_Minor;
    readonly int m_Flags;

    /// <summary>
    /// Minor and flags are zero here, so the result counts as default.
    /// </summary>
    public AssemblyIdentity3(PackedHandle origin, int start)
    {
        m_Origin = origin;
        m_Start = start;
        m_Primary = DefaultValue;
        m_Minor = 0;
        m_Secondary = DefaultValue;
        m_Flags = 0;
    }

    public AssemblyIdentity3(PackedHandle origin, int start, int primary, int minor, int secondary, int flags)
    {
        m_Origin = origin;
        m_Start = start;
        m_Primary = primary;
        m_Minor = minor;
        m_Secondary = secondary;
        m_Flags = flags;
    }

    [Marker]
    public PackedHandle GetOrigin() => m_Origin;

    [Marker]
    public int GetStart() => m_Start;

    [Marker]
    public int GetPrimary() => m_Primary;

    [Marker]
    public int GetSecondary() => m_Secondary;

    [Marker]
    public int GetMinor() => m_Minor;

    [Marker]
    public int GetFlags() => m_Flags;

    /// <summary>
    /// Uses the same six fields as IsSameAs, so equal values always produce equal hashes.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(
        GetOrigin().GetRawInt(),
        GetStart(),
        GetPrimary(),
        GetMinor(),
        GetSecondary(),
        GetFlags());

    public override bool Equals(object obj)
    {
        if (obj is AssemblyIdentity3 other)
            return IsSameAs(other);
        return false;
    }

    /// <summary>
    /// The origin handles are compared with ==, while the other five fields are compared as ints.
    /// </summary>
    public bool IsSameAs(AssemblyIdentity3 other) =>
        GetOrigin() == other.GetOrigin() &&
        GetStart() == other.GetStart() &&
        GetPrimary() == other.GetPrimary() &&
        GetMinor() == other.GetMinor() &&
        GetSecondary() == other.GetSecondary() &&
        GetFlags() == other.GetFlags();

    public bool IsDefault()
    {
        // Only primary is tested, so the six-argument constructor also yields a default value
        // whenever primary equals the sentinel.
        return GetPrimary() == DefaultValue;
    }

    /// <summary>
    /// A default value prints a fixed string, and any other value prints five of its numbers
    /// without the origin.
    /// </summary>
    private string GetDebugString() => IsDefault()
        ? StringTable4.GetString(-662161584)
        : string.Format(StringTable4.GetString(-662155562), GetStart(), GetPrimary(), GetMinor(), GetSecondary(), GetFlags());
}
