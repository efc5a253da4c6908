using System;
using Talrono.Evsatia.NET.Deployment;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// A version key followed by the export entries belonging to that version.
/// </summary>
sealed class RecordGroup2 : IEquatable<RecordGroup2>
{
    public RecordGroup2(FormatVersion2 key, IReadOnlyList<ExportEntry> items)
    {
        this.key = key;
        this.items = items;
    }

    RecordGroup2(RecordGroup2 other)
    {
        key = other.key;
        items = other.items;
    }

    FormatVersion2 key;
    IReadOnlyList<ExportEntry> items;

    /// <summary>
    /// Gets the version key of the group.
    /// </summary>
    public FormatVersion2 GetKey() => key;

    /// <summary>
    /// Sets the version key of the group.
    /// </summary>
    public void SetKey(FormatVersion2 key)
    {
        this.key = key;
    }

    /// <summary>
    /// Gets the list of items.
    /// </summary>
    public IReadOnlyList<ExportEntry> GetItems() => items;

    /// <summary>
    /// Sets the list of items.
    /// </summary>
    public void SetItems(IReadOnlyList<ExportEntry> items)
    {
        this.items = items;
    }

    /// <summary>
    /// Reads an object from a given binary reader.
    /// </summary>
    public static RecordGroup2 Read(BinaryReader reader, int size)
    {
        var s = reader.BaseStream;
        long start = s.Position;

        var key = FormatVersion2.ReadFrom(reader);

        var items = new List<ExportEntry>();
        // Entries are read until size bytes are consumed; an entry crossing the limit is still
        // read whole, and a size no larger than the key yields an empty list.
        while (s.Position - start < size)
        {
            items.Add(ExportEntry.ReadFromBinary(reader));
        }

        return new RecordGroup2(key, items);
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder("ccrp.ItemPartnerHeader" ?? "");

        sb.Append(" {");

        if (PrintMembers(sb))
            sb.Append(' ');

        sb.Append('}');

        return sb.ToString();
    }

    bool PrintMembers(StringBuilder sb)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();

        sb.Append("Version=" ?? "");
        sb.Append((object)GetKey());

        sb.Append(", " + "Partners" + " = ");
        // Appends the list object itself, so this prints its type name, not the entries.
        sb.Append((object)GetItems());

        return true;
    }

    /// <summary>
    /// Determines whether the specified object instances are considered unequal.
    /// </summary>
    public static bool operator !=(RecordGroup2 left, RecordGroup2 right) => !(left == right);

    /// <summary>
    /// Determines whether the specified object instances are considered equal.
    /// </summary>
    public static bool operator ==(RecordGroup2 left, RecordGroup2 right)
    {
        if (ReferenceEquals(left, right))
            return true;

        if (left is object)
            return left.Equals(right);

        return false;
    }

    /// <summary>
    /// Returns a hash code for this object.
    /// </summary>
    public override int GetHashCode()
    {
        // The list hashes by reference, so two groups with equal but separate lists hash
        // differently.
        return unchecked(
            ((EqualityComparer<Type>.Default.GetHashCode(typeof(RecordGroup2)) * -1521134295) +
                EqualityComparer<FormatVersion2>.Default.GetHashCode(key)) * -1521134295 +
                EqualityComparer<IReadOnlyList<ExportEntry>>.Default.GetHashCode(items));
    }

    /// <summary>
    /// Returns a value indicating whether this object is equal to a given object.
    /// </summary>
    public override bool Equals(object obj) => Equals(obj as RecordGroup2);

    /// <summary>
    /// Returns a value indicating whether this object is equal to a given object.
    /// </summary>
    public bool Equals(RecordGroup2 other)
    {
        return ReferenceEquals(this, other) || (other is object)
            && EqualityComparer<Type>.Default.Equals(this.GetType(), other.GetType())
                && EqualityComparer<FormatVersion2>.Default.Equals(key, other.key)
                && EqualityComparer<IReadOnlyList<ExportEntry>>.Default.Equals(items, other.items);
    }

    /// <summary>
    /// Creates a shallow clone of this object
    /// </summary>
    public RecordGroup2 Clone()
    {
        // Shallow: the clone shares the same items list.
        return new RecordGroup2(this);
    }

    /// <summary>
    /// Deconstructs an object.
    /// </summary>
    public void Deconstruct(out FormatVersion2 key, out IReadOnlyList<ExportEntry> items)
    {
        key = GetKey();
        items = GetItems();
    }
}
