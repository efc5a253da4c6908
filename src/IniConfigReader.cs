/*
 * Reads INI-style text into an array of match entries, one per name-value line. Each entry's
 * pattern is the section-qualified key and its single include is the value. Keys can be narrowed
 * by an optional case-insensitive Prefix, which is stripped, and then checked against patterns
 * taken from the source node according to the filter mode. PreparePatterns builds the
 * exact-pattern set and wildcard prefixes once, on the first Parse with filtering enabled, and
 * later parses reuse them.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using Talrono.FX.Text;

sealed class IniConfigReader
{
    public IniConfigReader(TreeNode7 source)
    {
        if (source is null)
            throw new ArgumentNullException(StringTable4.Get(-661683958));

        m_Source = source;
    }

    readonly TreeNode7 m_Source;
    FilterMode m_Mode;
    readonly string? m_Prefix;
    HashSet<string>? m_Patterns;
    List<string>? m_PatternPrefixes;

    public FilterMode GetMode()
    {
        return m_Mode;
    }

    public void SetMode(FilterMode mode)
    {
        m_Mode = mode;
    }

    public string? Prefix
    {
        get
        {
            return m_Prefix;
        }
        init
        {
            m_Prefix = value;
        }
    }

    /// <summary>
    /// Each source element is cast to NameFilter2, and a null FirstPattern throws. A pattern ending
    /// in '*' is stored whole in the set and also, without the star, as a prefix; for example,
    /// "Log*" adds "Log*" and "Log".
    /// </summary>
    void PreparePatterns()
    {
        if (GetMode() == FilterMode.Disabled)
            return;
        if (m_Patterns is not null)
            return;

        m_Patterns = new HashSet<string>();
        m_PatternPrefixes = new List<string>();

        foreach (NameFilter2 i in m_Source)
        {
            var pattern = i.FirstPattern ?? throw new CommandLineException(StringTable4.Get(-661683961));

            m_Patterns.Add(pattern);

            if (pattern.EndsWith('*'))
                m_PatternPrefixes.Add(pattern[..^1]);
        }
    }

    /// <exception cref="CommandLineException"/>
    public ParseResult Parse(TextReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(StringTable4.Get(-661683763));

        PreparePatterns();

        var sections = new List<MatchOptions>();
        string? section = null;

        var outline = 0;

        const char K_commentLiteral = ';';
        const char K_commentLiteral2 = '#';

        var commentLiterals = new[] { K_commentLiteral, K_commentLiteral2 };

        while (true)
        {
            var line = reader.ReadLine();
            if (line is null)
                break;

            // The counter includes blank and comment lines, so error messages report the line's
            // real position in the text.
            ++outline;

            // Everything from the first ';' or '#' onward is dropped, even inside a value, so "Out
            // = bin ; x" leaves "Out = bin".
            var cp = line.IndexOfAny(commentLiterals);
            if (cp != -1)
                line = line[..cp];

            line = line.Trim();
            if (line.Length == 0)
                continue;

            // Section?
            if (line.StartsWith('[') && line.EndsWith(']'))
            {
                // An empty "[]" clears the qualifier, so later keys get no prefix. Otherwise a
                // table suffix is appended unless the name already ends with '.'.
                section = line[1..^1];

                if (section.Length > 0 && !section.EndsWith('.'))
                    section += StringTable4.Get(-662455331);

                continue;
            }

            //
            // Parse a name-value pair in a [Name=Value] form.
            //

            var cp2 = line.IndexOf('=');
            if (cp2 == -1)
                throw new CommandLineException(string.Format(StringTable4.Get(-662468697), outline, line));

            //
            // Parse the key.
            //

            var key = section + line[..cp2].Trim();

            //
            // Parse the value text.
            //

            var valueText = line[(cp2 + 1)..].Trim();

            var prefix = Prefix;
            // The prefix test runs before the empty-value check, so lines outside the prefix are
            // skipped even when their value is empty.
            if (prefix is not null)
            {
                if (!key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    continue;

                key = key[prefix.Length..];
            }

            if (valueText.Length == 0)
                throw new CommandLineException(string.Format(StringTable4.Get(-662439867),
                    outline, line));

            //
            // Check if the key matches a known pattern.
            //

            if (GetMode() != FilterMode.Disabled && !m_Patterns!.Contains(key))
            {
                // With no exact match, the wildcard prefixes are tried. If none matches, Optional
                // skips the line and Required throws with the line number, text and key.
                var hasPrefixMatch = false;

                foreach (var patternPrefix in m_PatternPrefixes!)
                {
                    if (key.StartsWith(patternPrefix))
                    {
                        hasPrefixMatch = true;
                        break;
                    }
                }

                if (!hasPrefixMatch)
                {
                    switch (GetMode())
                    {
                        case FilterMode.Disabled:
                            break;

                        case FilterMode.Optional:
                            continue;

                        case FilterMode.Required:
                            throw new CommandLineException(string.Format(StringTable4.Get(-661683750), outline, line, key));

                        default:
                            throw new InvalidOperationException();
                    }
                }
            }

            //
            // Add an entry.
            //

            var entry = new MatchOptions
            {
                Pattern = key
            };
            // Every accepted line becomes its own entry, and repeated keys are not merged.
            entry.GetIncludes().Add(valueText);
            entry.SetPreference(false);

            sections.Add(entry);
        }

        return new ParseResult(m_Source, sections.ToArray(), -1);
    }

    public ParseResult Parse(Stream stream) => Parse(stream is not null ? new StreamReader(stream) : throw new ArgumentNullException(StringTable4.Get(-661683835)));

    /// <exception cref="CommandLineException"/>
    public ParseResult ParseFile(string path)
    {
        if (path is null)
            throw new ArgumentNullException(StringTable4.Get(-661683822));

        // The stream is disposed when ParseFile returns. Parse has already read to the end by
        // then.
        using var stream = File.OpenRead(path);
        return Parse(stream);
    }
}
