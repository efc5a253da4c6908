/*
 * Wraps a single ParseNode<DependencyNode> and forwards text, label, child, children, attributes,
 * metadata, formatting, equality and hashing to it. Dependencies are the wrapped node's children
 * and rules are its attributes. The INode2 views hand these lists out through ReifyList instead of
 * as the mutable IList. Clone builds new lists and sets them on the node taken from the source.
 * Equality and ordering of nothing else matter here: two wrappers are equal exactly when their
 * wrapped nodes are.
 */
#nullable enable

using Talrono.FX.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

sealed class DependencyNode :
    ParseNode<DependencyNode>.IOwner,
    ParserCore.IParseResult,
    INodeBase,
    INode2,
    IDescriptor,
    IFormattable,
    IDeepCloneable<DependencyNode>,
    IEquatable<DependencyNode>
{
    public DependencyNode()
    {
        // A parameterless instance starts with a freshly constructed node and owns no state beyond
        // it.
        m_Node = new ParseNode<DependencyNode>();
    }

    DependencyNode(in ParseNode<DependencyNode> node)
    {
        m_Node = node;
    }

    /// <summary>
    /// Used by Clone. It creates new List instances, sized to the source counts and holding the
    /// same dependency and rule elements, and sets them on the node taken from the source. The
    /// elements themselves are shared, not cloned.
    /// </summary>
    DependencyNode(DependencyNode other)
    {
        var node = other.m_Node;

        var dependencies = other.GetDependencies();
        var dependencyList = new List<INode2>(dependencies.Count);
        dependencyList.AddRange(dependencies);
        node.SetChildren(dependencyList);

        var rules = other.GetRules();
        var ruleList = new List<ArrayTypeDescriptor>(rules.Count);
        ruleList.AddRange(rules);
        node.SetAttributes(ruleList);

        m_Node = node;
    }

    /// <summary>
    /// This is the only state of the class; every member delegates to it, so equality and hashing
    /// depend on nothing else.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    ParseNode<DependencyNode> m_Node;

    public string GetLabel() => m_Node.GetText();

    public void SetLabel(string value) => m_Node.SetText(value);

    public string GetDescription() => m_Node.DisplayName();

    public void SetDescription(string value) => m_Node.SetSource(value);

    public bool IsSimple() => m_Node.IsSimple();

    public string? Caption
    {
        get => m_Node.Label;
        set => m_Node.Label = value;
    }

    public string GetTag() => m_Node.GetTag();

    public string GetKey() => m_Node.GetKey();

    public INode2? Source
    {
        get => m_Node.Child;
        set => m_Node.Child = value;
    }

    /// <summary>
    /// The explicit INode2 view passes the children through ReifyList rather than exposing the
    /// IList returned by the public GetDependencies.
    /// </summary>
    IReadOnlyList<INode2> INode2.GetDependencies() => GetDependencies().ReifyList();

    public IList<INode2> GetDependencies() => m_Node.GetChildren();

    public void SetDependencies(IList<INode2> value) => m_Node.SetChildren(value);

    IReadOnlyList<ArrayTypeDescriptor> INode2.GetRules() => GetRules().ReifyList();

    public IList<ArrayTypeDescriptor> GetRules() => m_Node.GetAttributes();

    public void SetRules(IList<ArrayTypeDescriptor> value) => m_Node.SetAttributes(value);

    public AssemblyInfo? Options
    {
        get => m_Node.Metadata;
        set => m_Node.Metadata = value;
    }

    /// <summary>
    /// Readiness here means the wrapped node is a leaf.
    /// </summary>
    public bool IsReady() => m_Node.IsLeaf();

    public TextUtil ToKey() => new TextUtil(GetKey());

    public override string ToString() => m_Node.ToString();

    public string Resolve(string? format) => m_Node.Format(format);

    public string ToString(string? format, IFormatProvider? formatProvider) => m_Node.ToString(format, formatProvider);

    /// <summary>
    /// The same instance is equal and null is not; otherwise the wrapped nodes decide, matching
    /// GetHashCode, which hashes the same node.
    /// </summary>
    public bool Equals(DependencyNode? other)
    {
        if (ReferenceEquals(this, other))
            return true;
        if (other is null)
            return false;
        return m_Node.Equals(other.m_Node);
    }

    public override int GetHashCode() => m_Node.GetHashCode();

    /// <summary>
    /// This delegates to TryGetChild; NotNullWhen(true) tells the compiler that dependency is
    /// non-null whenever the result is true.
    /// </summary>
    public bool HasDependency([NotNullWhen(true)] INode2? dependency, INodeKind kind = default) =>
        m_Node.TryGetChild(dependency, kind);

    public int FindPosition(INodeKind kind) => m_Node.IndexOf(kind);

    Type ParserCore.IParseResult.NodeType() => m_Node.NodeType();

    /// <summary>
    /// This wraps an existing node directly, without rebuilding its lists as the cloning
    /// constructor does.
    /// </summary>
    static DependencyNode Create(in ParseNode<DependencyNode> node) => new DependencyNode(in node);

    public static bool operator !=(DependencyNode? a, DependencyNode? b) => !(a == b);

    /// <summary>
    /// Two nulls are equal through ReferenceEquals. A null left side with a non-null right side is
    /// false. Otherwise Equals handles a null right side.
    /// </summary>
    public static bool operator ==(DependencyNode? a, DependencyNode? b)
    {
        if (ReferenceEquals(a, b))
            return true;
        if (a is null)
            return false;
        return a.Equals(b);
    }

    /// <summary>
    /// Any object that is not a DependencyNode becomes null through the as cast, so it compares
    /// unequal.
    /// </summary>
    public override bool Equals(object? obj) => Equals(obj as DependencyNode);

    public DependencyNode Clone() => new DependencyNode(this);

    static class SharedCache
    {
        public static ParseNode<DependencyNode>.NodeFactory Factory;
    }
}
