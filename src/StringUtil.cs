using System;
using System.Globalization;

/// <summary>
/// Ordinal string helpers and the invariant culture, as HeaderParser uses them.
/// </summary>
internal static class StringUtil
{
    internal static readonly CultureInfo invariantCulture = CultureInfo.InvariantCulture;

    public static bool EqualsOrdinal(string a, string b) => string.Equals(a, b, StringComparison.Ordinal);

    public static int IndexOfOrdinal(string s, string value) => s.IndexOf(value, StringComparison.Ordinal);
}
