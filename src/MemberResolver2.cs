/*
 * Lazily turns the resolver's requests into NodeGroup values and walks a license's members, using
 * enumerator objects that act as both the sequence and its cursor. NodeGroupSequence takes each
 * RequestOptions from GetRequests and sorts its items when the request is ordered. It resolves the
 * items to keys, then gathers, filters and de-duplicates the members of every item under every
 * key. It also flags the request when a member's owner differs from its key, unless the group
 * allows that. MatchSequence yields a license's limits, features, field targets and field members
 * in that fixed order, with each stage gated by the options, and NodeGroupEnumerator flattens a
 * group's items across its keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Talrono.FX.Linq;

sealed partial class MemberResolver2 : IRecord4
{
    private partial struct NodeGroup
    {
        internal sealed partial class NodeGroupEnumerator : IEnumerable<ILicense>, IEnumerator<ILicense>
        {
            [DebuggerHidden]
            public NodeGroupEnumerator(int state)
            {
                this.state = state;
                initialThreadId = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// Yields every item of every key in turn. State 0 fetches the key array, state 1
            /// resumes the open inner enumerator, and any other state ends the sequence. The
            /// handled flag is set before every normal return, so the finally block disposes this
            /// object only when an exception escapes.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                bool handled = false;
                try
                {
                    switch (state)
                    {
                        case 0:
                            state = -1;
                            keys = group.GetKeys();
                            // index walks the key array; when it reaches Length the sequence ends
                            // and the array reference is dropped.
                            index = 0;
                            break;
                        case 1:
                            state = -3;
                            break;
                        default:
                            handled = true;
                            return false;
                    }

                    for (; ; )
                    {
                        // A null inner enumerator means the next key's items must be opened. For
                        // example, with two keys holding 2 and 0 items, the calls yield two items,
                        // then open key 1, find it empty, advance index to 2 and return false.
                        if (inner == null)
                        {
                            if (index >= keys.Length)
                            {
                                keys = null;
                                handled = true;
                                return false;
                            }
                            inner = group.GetItems(keys[index]).GetEnumerator();
                            // -3 marks that an inner enumerator is open, which is also the state a
                            // resumed call sets.
                            state = -3;
                        }
                        if (inner.MoveNext())
                        {
                            current = inner.Current;
                            state = 1;
                            handled = true;
                            return true;
                        }
                        // The exhausted inner enumerator is released and cleared before index
                        // advances, so the next pass of the loop opens the following key's items.
                        ReleaseInner();
                        inner = null;
                        index = index + 1;
                    }
                }
                finally
                {
                    if (!handled)
                    {
                        ((IDisposable)this).Dispose();
                    }
                }
            }
        }
    }

    private sealed partial class NodeGroupSequence : IEnumerable<NodeGroup>, IEnumerator<NodeGroup>
    {
        [DebuggerHidden]
        public NodeGroupSequence(int state)
        {
            this.state = state;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        /// <summary>
        /// Produces one NodeGroup per request. State 0 opens the request enumerator, state 1
        /// resumes after a yield, and any other state reports the end. Every normal exit sets
        /// handled, so the finally block disposes only when an exception escapes.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            bool handled = false;
            try
            {
                MemberResolver2 resolver = this.resolver;
                switch (state)
                {
                    case 0:
                        state = -1;
                        // OfType keeps only RequestOptions entries, so other kinds returned by
                        // GetRequests are skipped without error.
                        requests = resolver.GetRequests().OfType<RequestOptions>().GetEnumerator();
                        state = -3;
                        break;
                    case 1:
                        state = -3;
                        break;
                    default:
                        handled = true;
                        return false;
                }

                while (requests.MoveNext())
                {
                    // A fresh scope per request is captured by the holder and match objects
                    // created below, so their Matches filters see this request's context and
                    // flags.
                    MemberScope scope = new MemberScope();
                    scope.resolver = resolver;
                    scope.request = requests.Current;

                    NodeGroup group = default(NodeGroup);
                    group.SetRequest(scope.request);
                    ScopedItem[] items = scope.request.GetItems();
                    // Items are sorted only when the request is Ordered and holds at least two of
                    // them; an empty or single-item array is left as it is.
                    if ((scope.request.GetFlags() & NodeFlags.Ordered) != 0)
                    {
                        if (items.Length >= 2)
                        {
                            items = MemberResolver2.SortItems(items);
                        }
                    }

                    // Each item is unwrapped and resolved to a part by the resolver, and only
                    // parts that pass IsValid become keys, so there can be fewer keys than items.
                    ILicense[] keys = items
                        .Select<ScopedItem, ScopedItem>(SelectorCache.Instance.Unwrap)
                        .Select<ScopedItem, ComposablePart>(resolver.ResolvePart)
                        .Where<ComposablePart>(SelectorCache.Instance.IsValid)
                        .ToArray();
                    group.SetKeys(keys);

                    // A group with no valid keys gets no results; it is still yielded unless
                    // skipEmpty is set.
                    if (group.GetKeys().Length != 0)
                    {
                        ScopeHolder holder = new ScopeHolder();
                        holder.scope = scope;
                        // The title is encoded once per group and shared through the holder with
                        // every match built below.
                        holder.encodedTitle = Base64Encoder.Encode(holder.scope.request.GetTitle().AsSpan());
                        IEnumerable<IDocumentBase> results = Array.Empty<IDocumentBase>().AsEnumerable();
                        foreach (ILicense key in group.GetKeys())
                        {
                            foreach (ILicense item in group.GetItems(key))
                            {
                                MatchItem match = new MatchItem();
                                match.holder = holder;
                                match.name = resolver.GetName(item, match.holder.scope.request.Context, match.holder.scope.request.GetFlags());
                                // A null name stays null; only a non-null name goes through the
                                // same encoder as the title.
                                if (match.name != null)
                                {
                                    match.name = Base64Encoder.Encode(match.name.AsSpan());
                                }
                                // Members must pass both the per-item match filter and the
                                // per-request scope filter. found can be enumerated twice: once in
                                // the owner check below and again through results.
                                IEnumerable<IDocumentBase> found = resolver
                                    .FindMembers(item, match.holder.scope.request.Context, match.holder.scope.request.GetFlags())
                                    .Where<IDocumentBase>(match.Matches)
                                    .Where<IDocumentBase>(match.holder.scope.Matches)
                                    .Memoize();
                                // Unless the group has an owner override or allows foreign
                                // members, any member whose owner is not the current key sets
                                // HasForeignMembers on the request. The flag only accumulates, and
                                // the loop does not stop at the first hit.
                                if (!group.HasOwnerOverride() && !group.IsForeignAllowed())
                                {
                                    foreach (IDocumentBase member in found)
                                    {
                                        if (!ReferenceEquals(member.GetOwner(), key))
                                        {
                                            RequestOptions request = group.GetRequest();
                                            request.SetFlags(request.GetFlags() | NodeFlags.HasForeignMembers);
                                        }
                                    }
                                }
                                // Concat only chains the sequences; nothing is evaluated until the
                                // Distinct().ToArray() call below.
                                results = results.Concat(found);
                            }
                        }
                        // Distinct drops a member reached through more than one item or key, using
                        // the members' default equality.
                        group.SetResults(results.Distinct().ToArray());
                    }
                    else if (skipEmpty)
                    {
                        continue;
                    }

                    // current receives a copy of the struct, so later changes to the local group
                    // do not alter the yielded value.
                    current = group;
                    state = 1;
                    handled = true;
                    return true;
                }

                // Once the requests run out, their enumerator is disposed and cleared and state
                // becomes -1, so further calls return false.
                DisposeRequests();
                requests = null;
                handled = true;
                return false;
            }
            finally
            {
                if (!handled)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        private void DisposeRequests()
        {
            state = -1;
            if (requests != null)
            {
                requests.Dispose();
            }
        }

        NodeGroup IEnumerator<NodeGroup>.Current
        {
            [DebuggerHidden]
            get
            {
                return current;
            }
        }

        [DebuggerHidden]
        void IEnumerator.Reset()
        {
            // Restarting is unsupported; a new pass needs a new enumerator from GetEnumerator.
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return current;
            }
        }

        /// <summary>
        /// This object hands itself out only for a call on its creating thread while in state -2.
        /// Any other call gets a new instance that shares the resolver, so separate enumerations
        /// never share cursor fields. skipEmpty is copied from skipEmptyArgument in both cases.
        /// </summary>
        [DebuggerHidden]
        IEnumerator<NodeGroup> IEnumerable<NodeGroup>.GetEnumerator()
        {
            NodeGroupSequence sequence;
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                sequence = this;
            }
            else
            {
                sequence = new NodeGroupSequence(0);
                sequence.resolver = resolver;
            }
            sequence.skipEmpty = skipEmptyArgument;
            return sequence;
        }

        [DebuggerHidden]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<NodeGroup>)this).GetEnumerator();
        }
    }

    private sealed partial class MatchSequence : IEnumerable<IDocumentBase>, IEnumerator<IDocumentBase>
    {
        [DebuggerHidden]
        public MatchSequence(int state)
        {
            this.state = state;
            initialThreadId = Environment.CurrentManagedThreadId;
        }

        /// <summary>
        /// Walks up to four stages in order: limits, features, field targets and field members. The
        /// stage local maps the resumed state to a position, and the stage &lt;= n checks let a
        /// skipped or finished stage fall through to open the next one. States 1 to 4 mean
        /// suspended inside that stage, and states -3 to -6 mean that stage's enumerator is open.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            bool handled = false;
            try
            {
                int stage;
                switch (state)
                {
                    case 0:
                        state = -1;
                        // filters carries the options, and its Matches methods filter all four
                        // member kinds against them.
                        filters = new MatchFilters();
                        filters.options = options;
                        stage = 0;
                        break;
                    case 1:
                        state = -3;
                        stage = 1;
                        break;
                    case 2:
                        state = -4;
                        stage = 2;
                        break;
                    case 3:
                        state = -5;
                        stage = 3;
                        break;
                    case 4:
                        state = -6;
                        stage = 4;
                        break;
                    default:
                        handled = true;
                        return false;
                }

                // When properties are excluded, stage stays 0 and the stage <= 1 block below moves
                // straight on to attributes.
                if (stage == 0 && filters.options.IncludeProperties() != 0)
                {
                    limits = license.GetLimits().Where<PropertyTarget>(filters.Matches).GetEnumerator();
                    state = -3;
                    stage = 1;
                }
                if (stage == 1)
                {
                    if (limits.MoveNext())
                    {
                        current = limits.Current;
                        state = 1;
                        handled = true;
                        return true;
                    }
                    DisposeLimits();
                    limits = null;
                }

                if (stage <= 1)
                {
                    // With every LimitsOnly bit set, enumeration ends after the limits stage, even
                    // when attributes, fields or members are enabled.
                    if ((flags & NodeFlags.LimitsOnly) == NodeFlags.LimitsOnly)
                    {
                        handled = true;
                        return false;
                    }
                    if (filters.options.IncludeAttributes() != 0)
                    {
                        features = license.GetFeatures().Where<AttributeInfo>(filters.Matches).GetEnumerator();
                        state = -4;
                        stage = 2;
                    }
                }
                if (stage == 2)
                {
                    if (features.MoveNext())
                    {
                        current = features.Current;
                        state = 2;
                        handled = true;
                        return true;
                    }
                    DisposeFeatures();
                    features = null;
                }

                if (stage <= 2)
                {
                    if (filters.options.IncludeFields() != 0)
                    {
                        fieldTargets = license.GetFieldTargets().Where<FieldTarget>(filters.Matches).GetEnumerator();
                        state = -5;
                        stage = 3;
                    }
                }
                if (stage == 3)
                {
                    if (fieldTargets.MoveNext())
                    {
                        current = fieldTargets.Current;
                        state = 3;
                        handled = true;
                        return true;
                    }
                    DisposeFieldTargets();
                    fieldTargets = null;
                }

                if (stage <= 3)
                {
                    if (filters.options.IncludeMembers() != 0)
                    {
                        fieldMembers = license.GetFieldMembers().Where<FieldMember>(filters.Matches).GetEnumerator();
                        state = -6;
                        stage = 4;
                    }
                }
                if (stage == 4)
                {
                    if (fieldMembers.MoveNext())
                    {
                        current = fieldMembers.Current;
                        state = 4;
                        handled = true;
                        return true;
                    }
                    DisposeFieldMembers();
                    fieldMembers = null;
                }

                // Getting here means every stage is either exhausted or disabled. For example,
                // with only fields enabled, the other three stages are skipped and just the
                // matching field targets are yielded.
                handled = true;
                return false;
            }
            finally
            {
                if (!handled)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }

        /// <summary>
        /// Each Dispose helper resets state to -1 before releasing its enumerator, so a later
        /// MoveNext takes the default branch and returns false.
        /// </summary>
        private void DisposeLimits()
        {
            state = -1;
            if (limits != null)
            {
                limits.Dispose();
            }
        }

        private void DisposeFeatures()
        {
            state = -1;
            if (features != null)
            {
                features.Dispose();
            }
        }

        private void DisposeFieldTargets()
        {
            state = -1;
            if (fieldTargets != null)
            {
                fieldTargets.Dispose();
            }
        }

        private void DisposeFieldMembers()
        {
            state = -1;
            if (fieldMembers != null)
            {
                fieldMembers.Dispose();
            }
        }

        IDocumentBase IEnumerator<IDocumentBase>.Current
        {
            [DebuggerHidden]
            get
            {
                return current;
            }
        }

        [DebuggerHidden]
        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        object IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Reuses this instance only on its creating thread in state -2, and otherwise builds a new
        /// one. The license, options and flags arguments are copied into the working fields every
        /// time, so each enumeration starts from the original arguments.
        /// </summary>
        [DebuggerHidden]
        IEnumerator<IDocumentBase> IEnumerable<IDocumentBase>.GetEnumerator()
        {
            MatchSequence sequence;
            if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
            {
                state = 0;
                sequence = this;
            }
            else
            {
                sequence = new MatchSequence(0);
            }
            sequence.license = licenseArgument;
            sequence.options = optionsArgument;
            sequence.flags = flagsArgument;
            return sequence;
        }

        [DebuggerHidden]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IDocumentBase>)this).GetEnumerator();
        }
    }
}
