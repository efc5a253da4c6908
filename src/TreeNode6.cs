using System;
using System.Collections.Generic;

/// <summary>
/// Represents a node in a binary image tree.
/// </summary>
abstract class TreeNode6 : AttributeStore
{
    internal TreeNode6(Descriptor3 descriptor)
    {
        this.SetDescriptor(descriptor);
    }

    public Descriptor3 GetDescriptor()
    {
        return descriptor;
    }

    void SetDescriptor(Descriptor3 value) => descriptor = value;

    Descriptor3 descriptor;

    public List<TreeNode6> GetChildren()
    {
        return children;
    }

    void SetChildren(List<TreeNode6> value) => children = value;

    List<TreeNode6> children = new List<TreeNode6>();

    /// <summary>
    /// Gets the parent node of this one that contains this node.
    /// </summary>
    public TreeNode6 Parent
    {
        get => this.parent;
        protected internal set => parent = value;
    }

    TreeNode6 parent;

    /// <summary>
    /// Links this node with a <paramref name="child"/> node.
    /// </summary>
    /// <param name="child">The child node to adopt.</param>
    internal void AddChild(TreeNode6 child)
    {
        this.GetChildren().Add(child);
        child.Parent = this;
    }

    /// <summary>
    /// True only after MoveToLinked has succeeded at least once; the list is created lazily.
    /// </summary>
    public bool HasLinked() // indicates whether item was relocated from this one
    {
        if (linked == null)
            return false;
        else
            return linked.Count > 0;
    }

    /// <summary>
    /// Never returns null; an empty array stands in when nothing was moved.
    /// </summary>
    public IReadOnlyList<TreeNode6> GetLinked()
    {
        IReadOnlyList<TreeNode6> result = linked;
        return result ?? Array.Empty<TreeNode6>();
    }

    /// <summary>
    /// Moves a child into the linked list only if it is currently a direct child; Parent is left
    /// unchanged, so a moved node still points back here.
    /// </summary>
    public bool MoveToLinked(TreeNode6 node)
    {
        if (!this.GetChildren().Remove(node))
            return false;

        if (linked == null)
            linked = new List<TreeNode6>();

        linked.Add(node);
        return true;
    }

    List<TreeNode6> linked;

    object tag;

    /// <summary>
    /// Gets or sets the value associated with this <see cref="TreeNode6"/> node.
    /// </summary>
    internal object Tag
    {
        get => this.tag;
        set => this.tag = value;
    }

    public virtual bool Accepts(NodeContext context)
    {
        return false;
    }
}
