/*
 * Returns the shared ordinal case-insensitive comparer, under which "A" equals "a".
 */
#nullable enable
using System;

internal static class StringComparers
{
    public static StringComparer GetIgnoreCaseComparer() => StringComparer.OrdinalIgnoreCase;
}
