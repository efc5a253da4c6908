/*
 * Scope node that owns an ordered list of child nodes. Children are made only through AddChild,
 * which attaches them to this group. Giving the group a new parent also points each child back at
 * this group.
 */
using System.Collections.Generic;

sealed partial class HostReference
{
    public readonly ScopedItem Item;

    public HostReference(ScopedItem item, ServiceContext context)
    {
        Item = item;
        Context = context;
    }
}

sealed class GroupNode2 : ScopeNode
{
    readonly List<ChildNode> m_Children;

    public GroupNode2(ScopeNode parent, DependencyNode3 node, ServiceContext context)
        : base(parent, node, context)
    {
        m_Children = new List<ChildNode>();
    }

    /// <summary>
    /// Returns the list itself, so callers see children added later.
    /// </summary>
    public IEnumerable<ChildNode> GetChildren() => m_Children;

    internal ChildNode AddChild(DependencyNode3 node, ServiceContext context)
    {
        // The new child gets this group as its parent before it is stored.
        var child = new ChildNode(this, node, context);
        m_Children.Add(child);
        return child;
    }

    public override ScopeNode Parent
    {
        get => base.Parent;
        // Sets this node's own parent, then reassigns this node as the parent of every child.
        internal set
        {
            base.Parent = value;
            foreach (var child in GetChildren())
                child.Parent = this;
        }
    }
}
