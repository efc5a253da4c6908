/*
 * Base record whose equality and hash code ignore the assembly version. Two items match when they
 * have the same runtime record type and IsSameAssembly, with IgnoreVersion, reports the same
 * assembly.
 */
using System;
using System.Text;

abstract record AssemblyItem : INamedItem
{
    public required AssemblyInfo Assembly { get; init; }

    public virtual bool Equals(AssemblyItem? other) =>
        ReferenceEquals(this, other) ||
        other is not null &&
        EqualityContract == other.EqualityContract &&
        AssemblyExtensions.IsSameAssembly(Assembly, other.Assembly, ComparisonOptions.IgnoreVersion);

    /// <summary>
    /// The hash uses the same IgnoreVersion option as Equals, so items that are equal also hash
    /// alike.
    /// </summary>
    public override int GetHashCode() =>
        HashCode.Combine(
            EqualityContract.GetHashCode(),
            AssemblyExtensions.GetIdentityHash(Assembly, ComparisonOptions.IgnoreVersion));

    public override string ToString() => base.ToString();

    /// <summary>
    /// Returning false means the record's ToString lists no members.
    /// </summary>
    protected virtual bool PrintMembers(StringBuilder builder) => false;
}
