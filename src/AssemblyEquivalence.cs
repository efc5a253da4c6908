/*
 * Decides whether two assembly identities count as equivalent. They do if the comparer says they
 * are equal, or if both are non-null and GetGroupIndices finds them in at least one common group.
 * A null comparer throws, and a null group list means only direct equality counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

static partial class AssemblyEquivalence
{
    public static bool AreEquivalent(
        AssemblyInfo? x,
        AssemblyInfo? y,
        IReadOnlyList<IReadOnlyList<AssemblyInfo>>? groups,
        NameComparer comparer)
    {
        if (comparer == null)
            throw new ArgumentNullException(StringTable4.GetString(-661679491));

        // This runs before the null check, so two nulls count as equivalent whenever the comparer
        // treats them as equal.
        if (comparer.Equals(x, y))
            return true;

        if (x == null || y == null)
            return false;

        return
            groups != null &&
            GetGroupIndices(groups, x, comparer).Intersect(GetGroupIndices(groups, y, comparer)).Any();
    }
}
