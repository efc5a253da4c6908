using Talrono.FX.IO;
using Talrono.FX.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

static partial class WildcardMatcher
{
    /// <summary>
    /// Tells whether the specified pattern is a wildcard one.
    /// </summary>
    /// <param name="pattern">A wildcard pattern.</param>
    /// <returns></returns>
    public static bool IsWildcardPattern(string pattern)
    {
        // Only '*' and '?' count as wildcards.
        return pattern.Contains('*') || pattern.Contains('?');
    }

    /// <summary>
    /// Converts a wildcard pattern to a regular expression.
    /// </summary>
    /// <param name="pattern">A wildcard pattern.</param>
    /// <param name="exactMatch"><c>true</c> if the regular expression should match case-sensitively; <c>false</c> to ignore case.</param>
    /// <returns></returns>
    static Regex WildcardToRegex(string pattern, bool exactMatch)
    {
        // The pattern is escaped first so that other regex metacharacters match literally. After
        // escaping, '*' becomes ".*" and '?' becomes a single ".".
        string regexPattern =
            Regex.Escape(pattern)
            .Replace("\\*", ".*")
            .Replace("\\?", ".");

        // The anchors force the whole string to match, not just a substring.
        regexPattern = "^" + regexPattern + "$";

        // Singleline lets "." match newlines, so '*' spans the whole input.
        var options =
            RegexOptions.ExplicitCapture |
            RegexOptions.Singleline |
            RegexOptions.CultureInvariant;

        if (!exactMatch)
            options |= RegexOptions.IgnoreCase;

        return new Regex(regexPattern, options);
    }

    /// <summary>
    /// Compares file paths for equality.
    /// </summary>
    public sealed partial class PathEqualityComparer : IEqualityComparer<string?>
    {
        /// <summary>
        /// Gets the default path equality comparer.
        /// </summary>
        public static readonly PathEqualityComparer Instance = new();

        /// <inheritdoc/>
        public bool Equals(string? x, string? y)
        {
            // Reference or ordinal equality is tested first, and it also covers both values being
            // null.
            if (x == y)
                return true;

            if (x == null || y == null)
                return false;

            return PathEquals(x, y);
        }

        /// <inheritdoc/>
        public int GetHashCode(string? s) => FileSystem.PathComparer.GetHashCode(s);
    }
}
