using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Provides regular expression based string helpers.
/// </summary>
internal static class RegexFilters
{
    /// <summary>
    /// Determines whether a string contains both marker substrings.
    /// </summary>
    /// <param name="value">The string to analyze.</param>
    /// <returns>
    /// <see langword="true"/> if the string contains both markers, 
    /// <see langword="false"/> otherwise.
    /// </returns>
    public static bool ContainsMarkers(string value)
    {
        if (value.Contains(StringTable4.airm(-662216440)))
        {
            return value.Contains(StringTable4.airm(-662216327));
        }

        return false;
    }

    public static IEnumerable<string> FilterByPattern(IEnumerable<string> values, string pattern, RegexOptionsFlags options)
    {
        var regex = BuildRegex(pattern, options);

        return values.Where(value => regex.IsMatch(value));
    }

    public static Regex BuildRegex(string pattern, RegexOptionsFlags options)
    {
        var mOptions = RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.CultureInvariant;

        if ((options & RegexOptionsFlags.IgnoreCase) != 0)
            mOptions |= RegexOptions.IgnoreCase;

        if ((options & RegexOptionsFlags.Compiled) != 0)
            mOptions |= RegexOptions.Compiled;

        try
        {
            return new Regex(pattern, mOptions);
        }
        catch (ArgumentException ex)
        {
            throw new FormatException(StringTable4.airm(-662112526), ex);
        }
    }
}
