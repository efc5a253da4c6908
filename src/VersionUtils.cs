/*
 * Compares, equates and hashes System.Version values in an exact mode and a wildcard mode, both
 * through the VersionKey struct, so equality, hash and ordering agree within each mode. Exact mode
 * casts all four components to 16-bit values. Wildcard mode treats a component of 65535 as unset
 * and forces every later component to 65535, and it maps null to the all-65535 key. The ByMode
 * methods dispatch on VersionComparerKind and throw ArgumentOutOfRangeException for any other
 * kind.
 */
#nullable enable

using Talrono.FX;
using System;

static partial class VersionUtils
{
    public static int CompareVersions(Version? a, Version? b) => CompareVersionsNullSafe(a, b);

    public static int CompareVersionsByMode(Version? a, Version? b, VersionComparerKind kind)
    {
        switch (kind)
        {
            case VersionComparerKind.Exact:
                return CompareVersionsNullSafe(a, b);
            case VersionComparerKind.Wildcard:
                return CompareWildcard(a, b);
            default:
                throw new ArgumentOutOfRangeException(StringTable4.GetString(-661677014));
        }
    }

    /// <summary>
    /// Two nulls are equal by reference; a null against a non-null version is never equal in exact
    /// mode.
    /// </summary>
    internal static bool AreEqualVersions(Version? a, Version? b)
    {
        if (ReferenceEquals(a, b))
            return true;
        if (a is not null && b is not null)
            return CreateExactKey(a).Equals(CreateExactKey(b));
        return false;
    }

    /// <summary>
    /// This hashes the same exact key that AreEqualVersions compares, so versions that are equal in
    /// exact mode get equal hashes.
    /// </summary>
    internal static int GetVersionHashCode(Version version) => CreateExactKey(version).GetHashCode();

    /// <summary>
    /// Null sorts before any non-null version. For example, comparing null with new Version(1, 0)
    /// returns -1.
    /// </summary>
    internal static int CompareVersionsNullSafe(Version? a, Version? b)
    {
        if (ReferenceEquals(a, b))
            return 0;
        if (a is null)
            return -1;
        if (b is null)
            return 1;
        return CreateExactKey(a).CompareTo(CreateExactKey(b));
    }

    static VersionKey CreateExactKey(Version version) => new VersionKey(version);

    /// <summary>
    /// Null is not treated specially here: it becomes the all-65535 key, so it equals a version
    /// whose Major is 65535.
    /// </summary>
    internal static bool AreEqualIgnoringUnset(Version? a, Version? b)
    {
        if (ReferenceEquals(a, b))
            return true;
        return CreateWildcardKey(a).Equals(CreateWildcardKey(b));
    }

    internal static int GetWildcardHashCode(Version version) => CreateWildcardKey(version).GetHashCode();

    internal static int CompareWildcard(Version? a, Version? b)
    {
        if (ReferenceEquals(a, b))
            return 0;
        // Because null maps to the all-65535 key, wildcard mode places null at or after every
        // version, whereas exact mode places it first.
        return CreateWildcardKey(a).CompareTo(CreateWildcardKey(b));
    }

    /// <summary>
    /// Example: new Version(1, 2) has Build and Revision of -1, so it gives the key
    /// 1.2.65535.65535. new Version(1, 2, 65535, 7) gives the same key because its Build forces
    /// Revision to 65535, so the two are equal.
    /// </summary>
    static VersionKey CreateWildcardKey(Version? version)
    {
        if (version is null)
            return new VersionKey(ushort.MaxValue, ushort.MaxValue, ushort.MaxValue, ushort.MaxValue);

        // Version reports an unset Build or Revision as -1, which the unchecked cast turns into
        // 65535, the unset marker.
        ushort major = (ushort)version.Major;
        ushort minor = (ushort)version.Minor;
        ushort build = (ushort)version.Build;
        ushort revision = (ushort)version.Revision;

        // Once a component is unset, every later component is forced unset too, so trailing values
        // after it never affect equality, hashing or order.
        if (major == ushort.MaxValue)
        {
            minor = ushort.MaxValue;
            build = ushort.MaxValue;
            revision = ushort.MaxValue;
        }
        else if (minor == ushort.MaxValue)
        {
            build = ushort.MaxValue;
            revision = ushort.MaxValue;
        }
        else if (build == ushort.MaxValue)
        {
            revision = ushort.MaxValue;
        }

        return new VersionKey(major, minor, build, revision);
    }

    public static bool AreVersionsEqual(Version? a, Version? b) => AreEqualVersions(a, b);

    public static bool AreVersionsEqualByMode(Version? a, Version? b, VersionComparerKind kind)
    {
        switch (kind)
        {
            case VersionComparerKind.Exact:
                return AreEqualVersions(a, b);
            case VersionComparerKind.Wildcard:
                return AreEqualIgnoringUnset(a, b);
            default:
                throw new ArgumentOutOfRangeException(StringTable4.GetString(-661677017));
        }
    }

    /// <summary>
    /// An explicit null check throws ArgumentNullException before the exact key is built.
    /// </summary>
    public static int GetStrictHashCode(Version version)
    {
        if (version is null)
            throw new ArgumentNullException(StringTable4.GetString(-661676996));
        return GetVersionHashCode(version);
    }

    public static int GetHashCodeByMode(Version version, VersionComparerKind kind)
    {
        ExceptionPolyfills.ThrowIfNull(version, StringTable4.GetString(-661676855));

        switch (kind)
        {
            case VersionComparerKind.Exact:
                return GetVersionHashCode(version);
            case VersionComparerKind.Wildcard:
                return GetWildcardHashCode(version);
            default:
                throw new ArgumentOutOfRangeException(StringTable4.GetString(-661676845));
        }
    }

    readonly partial struct VersionKey : IEquatable<VersionKey>, IComparable<VersionKey>
    {
        public readonly ushort Major;
        public readonly ushort Minor;
        public readonly ushort Build;
        public readonly ushort Revision;

        /// <summary>
        /// Omitted components default to 65535, the same unset marker used by wildcard keys.
        /// </summary>
        public VersionKey(ushort major, ushort minor = ushort.MaxValue, ushort build = ushort.MaxValue, ushort revision = ushort.MaxValue)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
        }

        public VersionKey(Version version)
        {
            Major = (ushort)version.Major;
            Minor = (ushort)version.Minor;
            Build = (ushort)version.Build;
            Revision = (ushort)version.Revision;
        }

        public bool Equals(VersionKey other) =>
            Major == other.Major &&
            Minor == other.Minor &&
            Build == other.Build &&
            Revision == other.Revision;

        public override bool Equals(object? obj) => obj is VersionKey other && Equals(other);

        /// <summary>
        /// Major and Minor are packed into one int and Build and Revision into another before
        /// combining; each value fits in 16 bits, so the two halves never overlap.
        /// </summary>
        public override int GetHashCode() =>
            HashCode.Combine(Major | Minor << 16, Build | Revision << 16);

        /// <summary>
        /// The first component pair whose comparison is non-null decides the result, checked in
        /// Major, Minor, Build, Revision order; if the Revision comparison is also null, the result
        /// is 0.
        /// </summary>
        public int CompareTo(VersionKey other) =>
            CompareComponent(Major, other.Major) ??
            CompareComponent(Minor, other.Minor) ??
            CompareComponent(Build, other.Build) ??
            CompareComponent(Revision, other.Revision).GetValueOrDefault();
    }
}
