/*
 * Walks the dependency graph outward from a node, adding extra edges implied by the group and
 * child scopes that surround it.
 */
using System.Collections.Generic;
using System.Linq;

static class NodeTraversal
{
    public static IEnumerable<DependencyNode3> EnumerateAncestors(DependencyNode3 node)
    {
        foreach (var parent in node.GetParentNodes())
            yield return parent;

        var group = node.GetScope() as GroupNode2;
        // The walk climbs outward only while the node is the Origin of each enclosing group,
        // stopping at the first scope that is not a GroupNode2 or is not headed by this node.
        while (group != null && ReferenceEquals(node, group.Origin))
        {
            foreach (var child in group.GetChildren())
                yield return child.Origin;

            group = group.GetOuterScope() as GroupNode2;
        }
    }

    public static IEnumerable<DependencyNode3> EnumerateChildLinks(DependencyNode3 node)
    {
        foreach (var child in node.GetChildNodes())
            yield return child;

        // Only the first ChildNode found among the scope's descendants is checked, so later ones
        // never yield an owner.
        var link = node.GetScope().EnumerateDescendants().OfType<ChildNode>().FirstOrDefault();
        if (link != null && ReferenceEquals(link.Origin, node))
            yield return link.GetOwner().Origin;
    }
}
