/*
 * Wraps one sequence of RecordGroup values with record-style members: value equality, hashing, a
 * printable form and a shallow Clone. Equality and hashing use the sequence's own Equals and
 * GetHashCode. For ordinary collections that means reference identity, so two sets over distinct
 * sequences with equal contents are unequal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

sealed class ItemSet
    : IEquatable<ItemSet>
{
    IEnumerable<RecordGroup> m_values;

    public ItemSet(IEnumerable<RecordGroup> enumerable)
    {
        m_values = enumerable;
    }

    /// <summary>
    /// Shares the same sequence instance, so Clone is shallow and changes to the underlying
    /// collection are seen through both objects.
    /// </summary>
    ItemSet(ItemSet other)
    {
        m_values = other.m_values;
    }

    Type EqualityContract()
    {
        return typeof(ItemSet);
    }

    public IEnumerable<RecordGroup> GetItems()
    {
        return m_values;
    }

    public void SetItems(IEnumerable<RecordGroup> value)
    {
        m_values = value;
    }

    public override string ToString()
    {
        var sb = new StringBuilder(StringTable4.airm(-662173144));
        sb.Append(StringTable4.airm(-662413970));
        if (PrintMembers(sb))
            sb.Append(' ');
        sb.Append('}');
        return sb.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable4.airm(-662172981));
        // Append(object) prints the sequence's ToString, not its elements, unless the concrete
        // type lists them.
        builder.Append((object)GetItems());
        return true;
    }

    public static bool operator !=(ItemSet left, ItemSet right)
    {
        return !(left == right);
    }

    public static bool operator ==(ItemSet left, ItemSet right)
    {
        // Both null, or the same instance, compare equal; a null left with a non-null right falls
        // through to false.
        if ((object)left == (object)right)
            return true;

        return left?.Equals(right) == true;
    }

    public override int GetHashCode()
    {
        return
            EqualityComparer<Type>.Default.GetHashCode(EqualityContract()) * -1521134295 +
            EqualityComparer<IEnumerable<RecordGroup>>.Default.GetHashCode(m_values);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as ItemSet);
    }

    public bool Equals(ItemSet other)
    {
        return ReferenceEquals(this, other) || !ReferenceEquals(other, null) &&
            EqualityContract() == other.EqualityContract() &&
            EqualityComparer<IEnumerable<RecordGroup>>.Default.Equals(m_values, other.m_values);
    }

    public ItemSet Clone()
    {
        return new ItemSet(this);
    }

    public void TryGetItems(out IEnumerable<RecordGroup> match)
    {
        match = GetItems();
    }
}
