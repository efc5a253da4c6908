#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One option (or verb) that CommandLineParser resolves names against: its one-letter short name,
/// its long names, and what it takes. A verb is matched by its long names as a word without a dash.
/// </summary>
internal sealed class NameFilter2
{
    readonly string? m_Name;
    readonly string[] m_Patterns;
    readonly OptionTraits m_Options;

    public NameFilter2(OptionTraits options, string? name, params string[] patterns)
    {
        m_Options = options ?? throw new ArgumentNullException(nameof(options));
        m_Name = name;
        m_Patterns = patterns;
    }

    public OptionTraits GetOptions() => m_Options;

    /// <summary>
    /// The short name, or null when the option has none.
    /// </summary>
    public string? FirstName => m_Name;

    /// <summary>
    /// The first long name, or null when the option has none.
    /// </summary>
    public string? FirstPattern => m_Patterns.Length != 0 ? m_Patterns[0] : null;

    /// <summary>
    /// The name a matched element is known by: the first long name, else the short name.
    /// </summary>
    public string? ResolveName(string? name) => FirstPattern ?? m_Name ?? name;

    /// <summary>
    /// A verb is looked for only when isSection is true and an option only when it is false.
    /// The short name matches exactly under ShortOption; a long name matches exactly under
    /// LongOption or SingleDashLongOption, and by its start under OptionAbbreviation.
    /// </summary>
    public MatchResult MatchesName(ReadOnlySpan<char> name, MatchOptions2 options, bool? isSection)
    {
        if (isSection.HasValue && isSection.Value != m_Options.IsVerb())
            return MatchResult.Inadequate;

        if (!m_Options.IsVerb())
        {
            if ((options & MatchOptions2.ShortOption) != 0 && m_Name != null && name.SequenceEqual(m_Name.AsSpan()))
                return MatchResult.Exact;
            if ((options & (MatchOptions2.LongOption | MatchOptions2.SingleDashLongOption)) == 0)
                return MatchResult.Inadequate;
        }

        foreach (var pattern in m_Patterns)
        {
            if (name.SequenceEqual(pattern.AsSpan()))
                return MatchResult.Exact;
        }

        if ((options & MatchOptions2.OptionAbbreviation) != 0 && name.Length != 0)
        {
            foreach (var pattern in m_Patterns)
            {
                if (pattern.AsSpan().StartsWith(name))
                    return MatchResult.Approximate;
            }
        }

        return MatchResult.Inadequate;
    }

    /// <summary>
    /// The option's names as they are written, e.g. "-v, --verbose".
    /// </summary>
    public override string ToString()
    {
        var prefix = m_Options.IsVerb() ? "" : "--";
        var names = m_Patterns.Select(i => prefix + i);
        if (m_Name != null)
            names = new[] { "-" + m_Name }.Concat(names);
        return string.Join(", ", names);
    }

    /// <summary>
    /// The option's names, after the name it was given by.
    /// </summary>
    public string ToString(string? argName) => argName == null ? ToString() : "'" + argName + "' as " + ToString();
}
