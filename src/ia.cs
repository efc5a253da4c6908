/*
 * Holds handlers built on Talrono.FX base classes for settings, plugins, validators and name
 * providers. Several work in two steps: ComputeResult reads named nodes near the owner during
 * initialization and keeps what it finds, and Apply or ApplyResult then act on that kept state.
 * SegmentedTextRewriter binds each semicolon-separated part of its name and later splices each
 * part's evaluated text back into the name, while ConditionalItemPlugin resolves a value node and
 * attaches a tracker to a condition node. The remaining classes check a name against sibling
 * references, collect names, or add fixed StringTable4 names to a name set.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Talrono.FX;

/// <summary>
/// Segments parsed from the name are kept between ComputeResult and ApplyResult. The state and flag
/// are copied into each binding when it is created, so they must be set before ComputeResult.
/// </summary>
sealed class SegmentedTextRewriter : NamedSettingBase<object>, IFlagState, Hook, IAnnotated
{
    ScopedItem? _State;
    bool _Flag;
    TextSegment[]? _Segments;

    /// <summary>
    /// True as soon as one bound segment can apply; false before ComputeResult has stored segments.
    /// </summary>
    public override bool Apply(NodeContext context)
    {
        TextSegment[]? segments = GetSegments();
        if (segments == null || segments.Length == 0)
            return false;

        foreach (var segment in segments)
        {
            if (segment.Binding != null && segment.Binding.CanApply(context))
                return true;
        }

        return false;
    }

    public ScopedItem? GetState()
    {
        return _State;
    }

    public void SetState(ScopedItem? value)
    {
        _State = value;
    }

    public bool GetFlag()
    {
        return _Flag;
    }

    public void SetFlag(bool value)
    {
        _Flag = value;
    }

    TextSegment[]? GetSegments()
    {
        return _Segments;
    }

    void SetSegments(TextSegment[]? value)
    {
        _Segments = value;
    }

    protected override object? ComputeResult(InitContext context)
    {
        if (Name() == null)
            return null;

        SettingBinding binding;
        TextSegment[] segments = ParseSegments(Name());
        if (segments.Length == 0)
            return null;

        ScopedItem? state = GetState();
        bool flag = GetFlag();

        // Whitespace-only parts, such as the middle one in "a;;b", get no binding and are left
        // unchanged by ApplyResult.
        foreach (var segment in segments)
        {
            if (!string.IsNullOrEmpty(segment.TrimmedText))
            {
                binding = new SettingBinding(Options(), segment.TrimmedText);
                binding.SetScope(state);
                binding.SetFlag(flag);
                binding.Initialize(context);
                segment.Binding = binding;
            }
        }

        SetSegments(segments);
        return null;
    }

    /// <summary>
    /// Offsets index the untrimmed name, adding one per separator: "a; b" yields "a" at 0 and " b"
    /// at 2 (trimmed "b"). Blank input gives no segments, whereas Split would return one blank
    /// part.
    /// </summary>
    TextSegment[] ParseSegments(string? text)
    {
        if (text == null || text.Trim() == string.Empty)
            return new TextSegment[0];

        int offset = 0;
        List<TextSegment> items = new List<TextSegment>();

        foreach (var part in text.Split(';'))
        {
            items.Add(new TextSegment
            {
                Offset = offset,
                Text = part,
                TrimmedText = part.Trim(),
            });

            offset += part.Length + 1;
        }

        return items.ToArray();
    }

    /// <summary>
    /// Requires a name and segments stored by ComputeResult, else throws. The stored offsets assume
    /// the name has not changed since parsing.
    /// </summary>
    protected override void ApplyResult(NodeContext context)
    {
        string r = Name() ?? throw new InvalidOperationException();

        TextSegment[]? segments = GetSegments();

        if (segments == null || segments.Length == 0)
            throw new InvalidOperationException();

        // Replacing from the last segment backwards keeps earlier offsets valid when a replacement
        // differs in length: in "a;b", b at 2 is replaced before a at 0. Each replacement covers
        // the untrimmed part, so that part's surrounding spaces are replaced as well.
        for (int i = segments.Length - 1; i >= 0; i--)
        {
            var segment = segments[i];

            if (segment.Binding != null && segment.Binding.CanApply(context))
            {
                string n = segment.Binding.Evaluate(context);
                r = r.Remove(segment.Offset, segment.Text!.Length).Insert(segment.Offset, n);
            }
        }

        // Only the rewritten string is validated; it is not stored here.
        Validate(r);
    }

    sealed class TextSegment
    {
        public int Offset { get; set; }
        public string? Text { get; set; }
        public string? TrimmedText { get; set; }
        public SettingBinding? Binding { get; set; }
    }
}

sealed class ReferenceNameValidator : ElementValidator<ReferenceElement>
{
    /// <summary>
    /// Invalid only when a source under the owner's reference container already has exactly this
    /// name, compared case-sensitively. Without an element or a container, the name is accepted.
    /// </summary>
    protected override bool IsValid(string name)
    {
        ReferenceElement? element = GetElement();
        if (element == null)
            return true;

        CompositeFilter? references = Lookup.Find(element.GetOwner(), StringTable4.Get(-662075999), null);
        if (references == null)
            return true;

        foreach (TreeNode6 child in references.GetChildren())
        {
            if (child is ContextSource source)
            {
                CompositeFilter? nameNode = Lookup.Find(source, StringTable4.Get(-662076152), null);
                if (nameNode != null && Helpers.TryGetText(nameNode, out string? existingName) && existingName == name)
                    return false;
            }
        }

        return true;
    }
}

sealed class ConditionalItemPlugin : PluginBase
{
    ResolvedValue? _Value;
    CompositeFilter? _ValueNode;

    /// <summary>
    /// The names looked up as the value and condition nodes are treated as special, in addition to
    /// the base class's names.
    /// </summary>
    public override bool IsSpecialName(string name)
    {
        if (name == StringTable4.Get(-662075471) || name == StringTable4.Get(-661963681))
            return true;

        return base.IsSpecialName(name);
    }

    /// <summary>
    /// A resolved value satisfies Apply without consulting the base.
    /// </summary>
    public override bool Apply(NodeContext context)
    {
        if (_Value != null && _Value.IsResolved())
            return true;

        return base.Apply(context);
    }

    protected override object? ComputeResult(InitContext initContext)
    {
        var context = new EvaluationContext();
        context.Owner = this;
        context.Context = initContext;

        // The scope from ResolveScope feeds both branches: Item1 is used to resolve the value
        // text, and both items go to the condition tracker.
        var scope = LazyEvaluation.Create<(ScopedItem, bool)>(context.ResolveScope);

        CompositeFilter? valueNode = Lookup.Find(GetOwner(), StringTable4.Get(-662075471), null);
        if (valueNode != null)
        {
            if (Helpers.TryGetText(valueNode, out string? text) && !string.IsNullOrEmpty(text))
            {
                // The value is kept only when the scope exists and the text resolves to a
                // ResolvedValue. Otherwise the text is reported missing, unless an earlier call
                // already stored a value.
                if (scope.Value.Item1 != null &&
                    context.Context.TryResolve(scope.Value.Item1, text, out ValueNode2? node) &&
                    node is ResolvedValue resolved)
                {
                    _ValueNode = valueNode;
                    _Value = resolved;
                }

                if (_Value == null)
                    context.Context.ReportMissing(text);
            }
        }

        CompositeFilter? conditionNode = Lookup.Find(GetOwner(), StringTable4.Get(-661963681), null);
        if (conditionNode != null && Helpers.TryGetText(conditionNode, out string? condition) && !string.IsNullOrEmpty(condition))
        {
            // The tracker becomes the condition node's fallback, takes the scope state and flag,
            // and is computed at once with the same init context.
            var tracker = new Tracker(conditionNode);
            conditionNode.SetFallback(tracker);
            tracker.SetState(scope.Value.Item1);
            tracker.SetFlag(scope.Value.Item2);
            tracker.SetEnabled(true);
            tracker.GetOrCompute(context.Context);
        }

        return null;
    }

    protected override void ApplyResult(NodeContext context)
    {
        // _ValueNode is set together with _Value, so it is non-null here. The resolved text is
        // written back into the value node before base handling.
        if (_Value != null)
            Helpers.SetText(_ValueNode!, _Value.GetText());

        base.ApplyResult(context);
    }

    sealed partial class EvaluationContext
    {
        public ConditionalItemPlugin Owner = null!;
        public InitContext Context = null!;
    }
}

sealed class MetadataItemProcessor : ExclusionBase
{
    protected override object? ComputeResult(InitContext context)
    {
        // Each child with a non-empty name node adds that name to the context; a missing source
        // adds nothing.
        ContextSource? source = FindSource();
        if (source == null)
            return null;

        foreach (TreeNode6 child in source.GetChildren())
        {
            CompositeFilter? node = Lookup.Find(child, StringTable4.Get(-662046182), null);
            if (node == null)
                continue;

            if (Helpers.TryGetText(node, out string? name) && !string.IsNullOrEmpty(name))
                context.AddName(name);
        }

        return null;
    }

    /// <summary>
    /// Searches a named container's children when present, else the owner's, and returns the first
    /// ContextSource accepted by IsPrimary. The predicate is built once and cached.
    /// </summary>
    ContextSource? FindSource()
    {
        TreeNode6 root = GetOwner();
        CompositeFilter? container = Lookup.Find(GetOwner(), StringTable4.Get(-662046192), null);
        if (container != null)
            root = container;

        return root.GetChildren()
            .OfType<ContextSource>()
            .FirstOrDefault(PredicateCache.CachedPredicate ?? (PredicateCache.CachedPredicate = PredicateCache.Instance.IsPrimary));
    }

    [Serializable]
    sealed partial class PredicateCache
    {
        public static Func<ContextSource, bool>? CachedPredicate;
        public static readonly PredicateCache Instance = new PredicateCache();
    }
}

abstract class ProjectItemFactory : LazyResolverBase
{
    protected override string? KeyName()
    {
        return null;
    }

    /// <summary>
    /// Registers the two names handled by CreateWrapper before base initialization runs.
    /// </summary>
    protected override void OnInitialize()
    {
        HashSet<string> names = GetNameSet();

        names.Add(StringTable4.Get(-662075766));
        names.Add(StringTable4.Get(-662076002));

        base.OnInitialize();
    }

    /// <summary>
    /// Each registered name maps to its own enabled wrapper type; any other name falls back to the
    /// base factory.
    /// </summary>
    protected override IFlagState CreateWrapper(string name, CompositeFilter filter)
    {
        if (name == StringTable4.Get(-662075766))
        {
            var wrapper = new ComponentWrapper(filter);
            wrapper.SetEnabled(true);
            return wrapper;
        }

        if (name == StringTable4.Get(-662076002))
        {
            var wrapper = new ItemWrapper(filter);
            wrapper.SetEnabled(true);
            return wrapper;
        }

        return base.CreateWrapper(name, filter);
    }
}

sealed class MetadataExclusionsProvider : IgnoredNameProvider
{
    /// <summary>
    /// Four names are added to the set from GetNameSet, and a name already present is ignored by
    /// the HashSet.
    /// </summary>
    protected override void OnInitialize()
    {
        HashSet<string> names = GetNameSet();

        names.Add(StringTable4.Get(-662076189));
        names.Add(StringTable4.Get(-662076280));
        names.Add(StringTable4.Get(-662076266));
        names.Add(StringTable4.Get(-662076227));

        base.OnInitialize();
    }
}
