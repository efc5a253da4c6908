/*
 * Provides two singleton comparers that each act as both an equality and an ordering comparer for
 * versions. GetComparer maps Value to the ascending comparer and Lazy to the descending one; any
 * other kind throws. Each nested class only forwards its three operations to VersionUtils helpers.
 */
using System;
using System.Collections.Generic;

abstract class VersionComparer : IEqualityComparer<Version>, IComparer<Version>
{
    public abstract bool Equals(Version? x, Version? y);

    public abstract int GetHashCode(Version obj);

    public abstract int Compare(Version? x, Version? y);

    #region API

    /// <summary>
    /// Gets a version comparer.
    /// </summary>
    /// <param name="mode">The comparison mode.</param>
    /// <returns>A version comparer.</returns>
    public static VersionComparer GetComparer(
        VersionComparerKind @mode) => mode switch
        {
            VersionComparerKind.Value => GetAscendingComparer(),
            VersionComparerKind.Lazy => GetDescendingComparer(),
            _ => throw new ArgumentOutOfRangeException(nameof(mode))
        };

    /// <summary>
    /// Gets a value comparer.
    /// </summary>
    /// <returns>A version comparer.</returns>
    public static VersionComparer GetAscendingComparer() => AscendingVersionComparer.Instance;

    /// <summary>
    /// Gets a lazy comparer.
    /// </summary>
    /// <returns>A version comparer.</returns>
    public static VersionComparer GetDescendingComparer() => DescendingVersionComparer.Instance;

    #endregion

    #region Facilities

    /// <summary>
    /// Equality and hashing use the plain VersionUtils helpers, and ordering uses
    /// CompareVersionsNullSafe.
    /// </summary>
    sealed class AscendingVersionComparer : VersionComparer
    {
        public static readonly AscendingVersionComparer Instance = new AscendingVersionComparer();

        /// <inheritdoc/>
        public override bool Equals(Version? x, Version? y) =>
            VersionUtils.AreEqualVersions(x, y);

        /// <inheritdoc/>
        public override int GetHashCode(Version obj)
        {
            // Null throws ArgumentNullException here instead of receiving a hash.
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            return VersionUtils.GetVersionHashCode(obj);
        }

        /// <inheritdoc/>
        public override int Compare(Version? x, Version? y) =>
            VersionUtils.CompareVersionsNullSafe(x, y);
    }

    /// <summary>
    /// Equality ignores unset version components, and hashing and ordering use the wildcard
    /// helpers.
    /// </summary>
    sealed class DescendingVersionComparer : VersionComparer
    {
        public static readonly DescendingVersionComparer Instance = new DescendingVersionComparer();

        /// <inheritdoc/>
        public override bool Equals(Version? x, Version? y) =>
            VersionUtils.AreEqualIgnoringUnset(x, y);

        /// <inheritdoc/>
        public override int GetHashCode(Version obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            // This hash must agree with AreEqualIgnoringUnset. Any two versions it treats as equal
            // need the same hash, or sets and dictionaries using this comparer will miss matches.
            return VersionUtils.GetWildcardHashCode(obj);
        }

        /// <inheritdoc/>
        public override int Compare(Version? x, Version? y) =>
            VersionUtils.CompareWildcard(x, y);
    }

    #endregion
}
