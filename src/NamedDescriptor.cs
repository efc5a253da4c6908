/*
 * An abstract record for named items whose value equality is written by hand. Two descriptors are
 * equal only when all of these match: the runtime record type, Name ignoring case, Category
 * ignoring assembly version, and Aliases in the same order under ordinal comparison.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Talrono.FX;
using Talrono.FX.Text;

internal abstract record NamedDescriptor : INamedItem
{
    public string? Name { get; init; }

    public required AssemblyInfo Category { get; init; }

    public required IReadOnlyList<string> Aliases { get; init; }

    public virtual bool Equals(NamedDescriptor? other)
    {
        if (ReferenceEquals(this, other))
            return true;
        if (other is null)
            return false;

        return
            EqualityContract == other.EqualityContract &&
            string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) &&
            AssemblyExtensions.IsSameAssembly(Category, other.Category, ComparisonOptions.IgnoreVersion) &&
            Aliases.SequenceEqual(other.Aliases, StringComparer.Ordinal);
    }

    /// <summary>
    /// Each hashed part follows one equality rule, so equal descriptors hash alike; a Name
    /// differing only in case hashes the same.
    /// </summary>
    public override int GetHashCode() =>
        HashCode.Combine(
            EqualityContract.GetHashCode(),
            Name?.GetHashCode(StringComparison.OrdinalIgnoreCase),
            AssemblyExtensions.GetIdentityHash(Category, ComparisonOptions.IgnoreVersion),
            HashCodeEx.SequenceCombine(Aliases, StringComparer.Ordinal));

    /// <summary>
    /// This replaces the record's member printing with object.ToString, which gives the type name.
    /// </summary>
    public override string ToString() => base.ToString()!;
}
