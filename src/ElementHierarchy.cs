/*
 * Yields the element itself, followed by the sequence from GetAncestors.
 */
using System.Collections.Generic;
using System.Linq;

static partial class ElementHierarchy
{
    public static IEnumerable<Element5> GetSelfAndAncestors(this Element5 element) =>
        GetAncestors(element).Prepend(element);
}
