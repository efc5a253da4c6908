/*
 * Finds a ColumnDescriptor in an ItemHolder by CacheKey. TryFind returns the first item that
 * CodeFilter.aatt accepts with the key set. GetRequired throws ArgumentOutOfRangeException, with
 * the key formatted into the message, when nothing is found.
 */
#nullable enable
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

internal static partial class ItemFinder
{
    public static ColumnDescriptor GetRequired(this ItemHolder holder, CacheKey key)
    {
        if (TryFind(holder, key, out var column))
            return column;
        throw new ArgumentOutOfRangeException(string.Format(StringTable4.airm(-662156107), key));
    }

    public static bool TryFind(this ItemHolder holder, CacheKey key, [NotNullWhen(true)] out ColumnDescriptor? column)
    {
        var filter = new CodeFilter();
        filter.Key = key;

        column = null;
        // A null Items list counts as not found rather than as an error.
        if (holder.Items == null)
            return false;

        column = holder.Items.FirstOrDefault(filter.aatt);
        return column != null;
    }

    private sealed partial class CodeFilter
    {
        public CacheKey Key;
    }
}
