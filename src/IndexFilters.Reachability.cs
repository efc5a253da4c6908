/*
 * Decides whether two identities are linked: either they are equal under the given equivalence, or
 * both appear in at least one common group, found by intersecting the group indexes each one
 * appears in.
 */
using Talrono.FX;
using System.Collections.Generic;
using System.Linq;

static partial class IndexFilters
{
    public static bool AreConnected(ItemIdentity? x, ItemIdentity? y, IReadOnlyList<IReadOnlyList<ItemIdentity>>? groups, IEquivalence cc)
    {
        ExceptionPolyfills.ThrowIfNull(cc);

        if (cc.Equals(x, y))
            return true;

        // A null identity counts as connected only when the equivalence has already judged it
        // equal to the other.
        if (x is null || y is null)
            return false;

        if (groups is not null)
        {
            if (EnumerateReachable(groups, x, cc).Intersect(EnumerateReachable(groups, y, cc)).Any())
                return true;
        }

        return false;
    }

    internal static IEnumerable<int> EnumerateReachable(IReadOnlyList<IReadOnlyList<ItemIdentity>> groups, ItemIdentity component, IEquivalence cc)
    {
        for (var i = 0; i < groups.Count; i++)
        {
            var g = groups[i];

            var p = 0;
            while (p < g.Count)
            {
                var c = g[p];
                if (cc.Equals(c, component))
                {
                    yield return i;
                }

                p++;
            }
        }
    }
}
