using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

internal sealed partial class ReplacementSet
{
    List<Replacement> replacements = new List<Replacement>();

    /// <summary>
    /// Inserts text within a source without having to worry
    /// about string size changes due to preceding replacements. You may apply these
    /// replacements in any order, without loosing references to the original source.
    /// Just make sure all locations come before any actual replacement.
    /// </summary>
    /// <param name="location">Usually from someMatch.Index</param>
    /// <param name="lengthToRemove">Usually from (someMatch.Length - (first capture's match length))</param>
    /// <param name="value">A first capture value, but not its length</param>
    public void Add(int location, int lengthToRemove, string value)
    {
        // A replacement at the same location and length overwrites the earlier value instead of
        // adding a second edit on the same span; overlapping spans with different lengths are kept
        // as separate entries.
        Replacement existing = null;
        var matches = from replacement
                   in replacements
                      where replacement.Location() == location && replacement.Length() == lengthToRemove
                      select replacement;

        foreach (var match in matches)
        {
            existing = match;
            break;
        }

        if (existing != null)
        {
            existing.Value(value);
        }
        else
        {
            replacements.Add(new Replacement(location, lengthToRemove, value));
        }
    }

    /// <summary>
    /// Inserts text within a source without having to worry
    /// about string size changes due to preceding replacements. You may apply these
    /// replacements in any order, without loosing references to the original source.
    /// Just make sure all locations come before any actual replacement.
    /// Example: .Add(someMatch.Groups[2], "value");
    /// </summary>
    /// <param name="group">The group whose text is replaced</param>
    /// <param name="value">The replacement value</param>
    public void Add(Group group, string value)
    {
        // Note: Do not replace if source values are the same
        if (group.Value.Equals(value, StringComparison.Ordinal))
        {
            return;
        }

        Add(group.Index, group.Length, value);
    }

    /// <summary>
    /// Replaces the text of a group within a source
    /// </summary>
    /// <param name="source"></param>
    /// <param name="group"></param>
    /// <param name="value"></param>
    /// <returns>A modified source with the replaced value</returns>
    public static string Replace(string source, Group group,
        string value)
    {
        if (group.Value.Equals(value, StringComparison.Ordinal))
        {
            return source;
        }

        int location = group.Index;

        // Removal happens before insertion at the same index, so the group span is swapped for the
        // new value in one pass.
        source = source.Remove(location, group.Length);
        source = source.Insert(location, value);

        return source;
    }

    public static string ReplaceAt(string source, int location, int lengthToRemove,
        string value)
    {
        source = source.Remove(location, lengthToRemove);
        source = source.Insert(location, value);
        return source;
    }

    /// <summary>
    /// returns the resulting string of the manipulation
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public string Apply(string source)
    {
        // Replacements are applied in ascending original location, so each one can be shifted by
        // the net length change of those before it.
        replacements.Sort();

        int offset = 0;

        foreach (var replacement in replacements)
        {
            var location = replacement.Location();
            var length = replacement.Length();
            var value = replacement.Value();

            // The offset is the running length change: removing 3 chars and inserting 5 moves
            // every later location by +2.
            location += offset;
            source = source.Remove(location, length);
            offset -= length;
            source = source.Insert(location, value);
            offset += value.Length;
        }

        // The set is emptied after applying, so a second Apply on new source starts with no
        // pending replacements.
        replacements.Clear();
        return source;
    }

    sealed partial class Replacement :
        IComparable<Replacement>
    {
        int location;
        int length;
        string value;

        public Replacement(int location, int lengthToRemove,
            string value)
        {
            Location(location);
            Length(lengthToRemove);
            Value(value);
        }

        /// <summary>
        /// Ordering uses location only, so entries at the same location have no defined relative
        /// order after sorting.
        /// </summary>
        public int CompareTo(Replacement other)
        {
            return Location().CompareTo(other.Location());
        }
    }
}
