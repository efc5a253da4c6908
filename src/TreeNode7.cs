/*
 * Holds NameFilter2 items in a tree of nodes, each with an optional name, its own items and child
 * nodes. Enumeration is depth-first: a node yields its own items, then every item of each child in
 * turn. FindMatches walks that sequence, sorts candidates into exact and approximate matches, and
 * throws on ambiguity. Resolve wraps FindMatches and turns "nothing found" into an error.
 */
#nullable enable

using System.Collections.Generic;
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using Talrono.FX;

[Serializable]
sealed class TreeNode7 : IEnumerable<NameFilter2>
{
    public TreeNode7()
    {
    }

    public TreeNode7(string? name)
    {
        _name = name.Nullify();
    }

    #region Identity

    /// <summary>
    /// Gets the name of the node. <c>null</c> if unavailable.
    /// </summary>
    public string? Name => _name;

    private readonly string? _name;

    #endregion

    #region Items

    /// <summary>
    /// Adds an item to the node.
    /// </summary>
    public void Add(NameFilter2 item)
    {
        // Null items are rejected so that matching need not handle null entries.
        if (item is null)
            throw new ArgumentNullException(nameof(item));

        _items.Add(item);
    }

    /// <summary>
    /// Adds a collection of items to the node.
    /// </summary>
    public void AddChildren([NullableAnnotation] IEnumerable<NameFilter2>? items)
    {
        if (items is null)
            throw new ArgumentNullException(nameof(items));

        foreach (var i in items)
            Add(i);
    }

    /// <summary>
    /// Gets the items of the node.
    /// </summary>
    public IReadOnlyList<NameFilter2> GetItems() => _items;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly List<NameFilter2> _items = new List<NameFilter2>();

    #endregion

    #region Children

    /// <summary>
    /// Adds a child node.
    /// </summary>
    public void AddChild(TreeNode7 child)
    {
        if (child is null)
            throw new ArgumentNullException(nameof(child));

        // Enumeration recurses into children, so a node added as its own child would make the
        // enumeration loop forever.
        if (ReferenceEquals(child, this))
            throw new ArgumentException("A recursive section reference is not allowed.", nameof(child));

        _children.Add(child);
    }

    /// <summary>
    /// Adds a collection of child nodes.
    /// </summary>
    public void AddChildren([NullableAnnotation] IEnumerable<TreeNode7>? children)
    {
        if (children is null)
            throw new ArgumentNullException(nameof(children));

        foreach (var i in children)
            AddChild(i);
    }

    /// <summary>
    /// Gets the child nodes.
    /// </summary>
    public IReadOnlyList<TreeNode7> GetChildren() => _children;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly List<TreeNode7> _children = new List<TreeNode7>();

    #endregion

    #region Enumeration

    /// <summary>
    /// Enumerates all <see cref="NameFilter2"/> instances of the node and of its children.
    /// </summary>
    public IEnumerator<NameFilter2> GetEnumerator()
    {
        // Order example: a node with item A, whose child has item B and a grandchild holding C,
        // yields A, B, C.
        foreach (var i in _items)
            yield return i;

        foreach (var i in _children)
        {
            foreach (var j in i)
                yield return j;
        }
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion

    /// <summary>
    /// Unnamed nodes fall back to the default type name.
    /// </summary>
    public override string? ToString() => Name ?? base.ToString();

    #region Utilities

    internal NameFilter2 Resolve(string? name, MatchOptions2 options, bool? isSection)
    {
        var i = FindMatches(name, options, isSection);
        if (i is null)
        {
            // An isSection of null or false both use the phrase wording.
            string formatString = isSection == true ?
                "Cannot locate the requested \"{0}\" section within the feedback." :
                "Cannot locate the requested \"{0}\" phrase within the feedback.";

            throw new CommandLineException(string.Format(formatString, name));
        }

        return i;
    }

    internal NameFilter2? FindMatches(string? name, MatchOptions2 options, bool? isSection)
    {
        var nonambiguousCandidates = new List<NameFilter2>();
        var candidates = new List<NameFilter2>();
        NameFilter2? result = null;

        foreach (var i in this)
        {
            // Any result other than the three known ones throws InvalidOperationException.
            switch (i.MatchesName(name.AsSpan(), options, isSection))
            {
                case MatchResult.Exact:
                    nonambiguousCandidates.Add(i);
                    // An exact match always replaces any approximate result chosen earlier.
                    result = i;
                    break;
                case MatchResult.Approximate:
                    candidates.Add(i);
                    if (nonambiguousCandidates.Count == 0) // not interested if there are already strong candidates
                        result = i;
                    break;
                case MatchResult.Inadequate:
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        // One exact match wins even when several approximate ones exist. Two or more exact
        // matches, or zero exact and two or more approximate, throw and list the candidates.
        // Example: exact X with approximates Y and Z returns X; approximates Y and Z alone throw.
        if (nonambiguousCandidates.Count > 1)
        {
            throw new CommandLineException(string.Format(
                "Ambiguity detected: the element resolves to {0}.",
                JoinNames(nonambiguousCandidates, name)));
        }
        else if (nonambiguousCandidates.Count == 0 && candidates.Count > 1)
        {
            throw new CommandLineException(string.Format(
                "Ambiguity detected: the element resolves to {0}.",
                JoinNames(candidates, name)));
        }

        // Returns null when nothing matched, or the single exact or approximate match.
        return result;
    }

    internal static string JoinNames(IEnumerable<NameFilter2> candidates, string? argName) =>
          string.Join(
              "; ",
              candidates.Select(i => i.ToString(argName).TerminateWith('.')));
    #endregion
}
