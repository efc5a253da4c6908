/*
 * Pairs a RuleTarget with a read-only list of RuleItem values, with get and set methods, a debug
 * string and equality over both fields. The constructors, Clone and Deconstruct pass the list on
 * by reference and never copy it, so changes made through a shared list are seen by every RuleSet
 * holding it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

sealed class RuleSet : IEquatable<RuleSet>
{
    RuleTarget target;
    IReadOnlyList<RuleItem> items;

    public RuleSet(RuleTarget target, IReadOnlyList<RuleItem> items)
    {
        this.target = target;
        this.items = items;
    }

    RuleSet(RuleSet original)
    {
        target = original.target;
        items = original.items;
    }

    Type GetObjectType()
    {
        return typeof(RuleSet);
    }

    public RuleTarget GetTarget()
    {
        return target;
    }

    public void SetTarget(RuleTarget value)
    {
        target = value;
    }

    public IReadOnlyList<RuleItem> GetItems()
    {
        return items;
    }

    public void SetItems(IReadOnlyList<RuleItem> value)
    {
        items = value;
    }

    public override string ToString()
    {
        var builder = new StringBuilder(StringTable4.GetString(-662164658));
        builder.Append(StringTable4.GetString(-662413970));
        // AppendFields always returns true, so the text always has a space before the closing
        // brace.
        if (AppendFields(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    bool AppendFields(StringBuilder builder)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable4.GetString(-662164655));
        builder.Append(GetTarget());
        builder.Append(StringTable4.GetString(-662164639));
        // Appends the list's own ToString result; for List<T> or an array this is the type name,
        // not the items.
        builder.Append(GetItems());
        return true;
    }

    public static bool operator !=(RuleSet? left, RuleSet? right)
    {
        return !(left == right);
    }

    public static bool operator ==(RuleSet? left, RuleSet? right)
    {
        if (ReferenceEquals(left, right))
            return true;
        if (left is null)
            return false;
        return left.Equals(right);
    }

    public override int GetHashCode()
    {
        // Folds in the type hash, the target and the list with the same multiply-and-add steps as
        // ActivationRecord, so sets that are equal get equal hashes.
        int hash = EqualityComparer<Type>.Default.GetHashCode(GetObjectType()) * -1521134295;
        hash = (hash + EqualityComparer<RuleTarget>.Default.GetHashCode(target)) * -1521134295;
        return hash + EqualityComparer<IReadOnlyList<RuleItem>>.Default.GetHashCode(items);
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as RuleSet);
    }

    public bool Equals(RuleSet? other)
    {
        if (ReferenceEquals(this, other))
            return true;
        if (other is null)
            return false;

        // The list is compared through its own Equals. For a type that does not override it, such
        // as List<T>, two separate lists with the same items make the sets unequal.
        return
            GetObjectType() == other.GetObjectType() &&
            EqualityComparer<RuleTarget>.Default.Equals(target, other.target) &&
            EqualityComparer<IReadOnlyList<RuleItem>>.Default.Equals(items, other.items);
    }

    public RuleSet Clone()
    {
        return new RuleSet(this);
    }

    public void Deconstruct(out RuleTarget target, out IReadOnlyList<RuleItem> items)
    {
        target = GetTarget();
        items = GetItems();
    }
}
