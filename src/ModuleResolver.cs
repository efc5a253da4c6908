/*
 * Links dependency nodes, references and symbols. It resolves one reference to at most one node,
 * walks dependencies recursively, matches call-site references in a scope against a given symbol,
 * and lists the references of a node together with those of the nodes EnumerateDistinct returns.
 * EnumerateLinks gathers candidate symbols from the scope, and also from the context's types when
 * a context is given. It then keeps each candidate whose call, calli, newobj or callvirt
 * references match the symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ModuleResolver {
    /// <summary>
    /// Yields one node when TryResolve finds it and nothing otherwise, so a failed resolution looks
    /// like an empty sequence.
    /// </summary>
    internal IEnumerable<DependencyNode3> GetBinding(Node2 reference) {
        DependencyNode3 node = this.TryResolve(reference);
        if (node != null) {
            yield return node;
        }
    }

    /// <summary>
    /// Walks GetDependencies depth-first, and owner must be set before Scan runs. The visited set
    /// stops a node's dependencies from being expanded twice, which also ends cycles. A node
    /// reachable along several paths is still yielded once per path.
    /// </summary>
    private sealed class MemberScanner
    {
        internal ModuleResolver owner;
        private readonly HashSet<DependencyNode3> visited = new HashSet<DependencyNode3>();

        internal IEnumerable<DependencyNode3> Scan(DependencyNode3 node)
        {
            if (!visited.Add(node))
            {
                yield break;
            }
            foreach (DependencyNode3 dependency in owner.GetDependencies(node))
            {
                yield return dependency;
                foreach (DependencyNode3 nested in Scan(dependency))
                {
                    yield return nested;
                }
            }
        }
    }

    /// <summary>
    /// Yields nothing when the symbol has no base reference. Otherwise it pairs each other
    /// candidate with its matching references and skips candidates that have none.
    /// </summary>
    internal static IEnumerable<KeyValuePair<SymbolNode3, Node2[]>> EnumerateLinks(SymbolNode3 symbol, bfr scope, ResolutionContext context)
    {
        ModuleResolver.ItemHolder holder = new ModuleResolver.ItemHolder();
        holder.item = symbol;
        SceneNode baseNode = holder.item.BaseReference();
        if (baseNode == null)
        {
            yield break;
        }
        bool matchByName = holder.item.HasFlag16() && holder.item.HasResolvableName();
        IEnumerable<SymbolNode3> candidates = NodeSequences.alkf(scope);
        IEnumerable<ConfigEntry3> types;
        if (context == null)
        {
            types = null;
        }
        else
        {
            types = context.Types();
        }
        if (types != null)
        {
            // Context types add candidates through holder.ayiv, and Distinct removes symbols found
            // both ways.
            candidates = candidates.Union(context.Types().SelectMany(new Func<ConfigEntry3, IEnumerable<SymbolNode3>>(holder.ayiv))).Distinct<SymbolNode3>();
        }
        Func<AttributeProvider, AttributeProvider, bool> filter;
        if (context == null)
        {
            filter = null;
        }
        else
        {
            filter = context.Filter();
        }
        // The predicate delegate is built on first use and cached in a static field for later
        // calls.
        Func<SymbolNode3, bool> predicate = ModuleResolver.FilterCache.predicate;
        if (predicate == null)
        {
            predicate = new Func<SymbolNode3, bool>(ModuleResolver.FilterCache.Instance.aykd);
            ModuleResolver.FilterCache.predicate = predicate;
        }
        foreach (SymbolNode3 candidate in candidates.Where(predicate))
        {
            // The symbol is never reported as linking to itself.
            if (ReferenceEquals(candidate, holder.item))
            {
                continue;
            }
            List<Node2> matches = null;
            foreach (Node2 reference in candidate.GetProxy().blen())
            {
                bool matched = false;
                AttributeProvider target = reference.beps() as AttributeProvider;
                if (target != null)
                {
                    bool isVirtualCall = false;
                    switch (reference.bepr())
                    {
                        case OpCode2.Call:
                        case OpCode2.Calli:
                        case OpCode2.Newobj:
                            break;
                        case OpCode2.Callvirt:
                            isVirtualCall = true;
                            break;
                        // Any other opcode moves on to the next reference without testing it.
                        default:
                            continue;
                    }
                    AttributeProvider resolved = NodeSequences.alkf(target);
                    bool useFilter;
                    if (filter == null)
                    {
                        useFilter = false;
                    }
                    else
                    {
                        useFilter = filter((AttributeProvider)holder.item, resolved);
                    }
                    bool same;
                    // When the context filter accepts the pair, AreCompatible compares them and is
                    // told whether the call was virtual. Otherwise maa compares them.
                    if (useFilter)
                    {
                        same = ModuleResolver.AreCompatible((AttributeProvider)holder.item, resolved, isVirtualCall);
                    }
                    else
                    {
                        same = ItemComparison.maa((AttributeProvider)holder.item, resolved, null);
                    }
                    // A failed comparison can still match when matchByName holds, the resolved
                    // item passes the label test, and its ExtraInfo compares equal by maa to the
                    // symbol's base reference.
                    if (same)
                    {
                        matched = true;
                    }
                    else if (matchByName && (!resolved.__na5e98822daf3fe37e5ed74bd() || (resolved.__na5e98822daf3fe37e5ed74bd() && ((NamedElement)resolved).ReadLabel() == StringTable4.airm(-662455662))) && ItemComparison.maa(((NamedElement)resolved).ExtraInfo, (ScopedItem)baseNode, null))
                    {
                        matched = true;
                    }
                }
                if (matched)
                {
                    // The list is made only on the first match, so a candidate without matches
                    // allocates nothing and is not yielded.
                    if (matches == null)
                    {
                        matches = new List<Node2>();
                    }
                    matches.Add(reference);
                }
            }
            if (matches != null)
            {
                yield return new KeyValuePair<SymbolNode3, Node2[]>(candidate, matches.ToArray());
            }
        }
    }

    internal IEnumerable<Node2> EnumerateReferencing(DependencyNode3 node, Node2 excluded)
    {
        foreach (Node2 reference in node)
        {
            // This breaks out of the loop instead of skipping one item. The excluded reference and
            // every reference after it in this node are left out before the EnumerateDistinct
            // nodes are walked.
            if (ReferenceEquals(reference, excluded))
            {
                break;
            }
            yield return reference;
        }
        foreach (DependencyNode3 distinct in this.EnumerateDistinct(node))
        {
            foreach (Node2 reference in distinct)
            {
                yield return reference;
            }
        }
    }
}
