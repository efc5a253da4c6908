/*
 * Compares by object identity: two values are equal only when they are the same instance, whatever
 * Equals T0 defines.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

sealed class ReferenceEqualityComparer2<T0> : EqualityComparer<T0> where T0 : class
{
    internal static ReferenceEqualityComparer2<T0> Instance;

    static ReferenceEqualityComparer2()
    {
        Instance = new ReferenceEqualityComparer2<T0>();
    }

    public override bool Equals(T0 x, T0 y)
    {
        return x == y;

    }

    public override int GetHashCode(T0 obj)
    {
        // RuntimeHelpers.GetHashCode ignores any override, which keeps hashes consistent with the
        // identity test above.
        return RuntimeHelpers.GetHashCode(obj);
    }
}
