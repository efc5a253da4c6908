/*
 * Parses a semicolon-separated list of key=value pairs into an ordinal, case-sensitive dictionary,
 * exposes it through an indexer and writes it back in the same form. A separate static helper uses
 * a regular expression to strip segments whose leading name equals a given group from such
 * strings, together with a related suffix on the segment before them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Talrono.FX.Text;
using Talrono.FX.Threading;

sealed class KeyValueSettings
{
    /// <summary>
    /// Null or empty input leaves the dictionary empty. Each non-empty element splits at its first
    /// '=', so "a = 1; b=x=y" gives a→"1" and b→"x=y". An element with no '=' throws, and a
    /// repeated key keeps its last value.
    /// </summary>
    public KeyValueSettings(string? source)
    {
        if (string.IsNullOrEmpty(source))
            return;

        var elements = source.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var element in elements)
        {
            var segments = element.Split(['='], 2);
            if (segments.Length != 2)
                throw new Exception();

            var k = segments[0].Trim();
            var v = segments[1].Trim();
            m_Properties[k] = v;
        }
    }

    readonly Dictionary<string, string?> m_Properties = new(StringComparer.Ordinal);

    [IndexerName("Item")]
    public string? this[string key]
    {
        // Missing keys read as null; assigning null removes the key rather than storing it.
        get => m_Properties.TryGetValue(key, out var value) ? value : null;
        set
        {
            if (value is not null)
                m_Properties[key] = value;
            else
                m_Properties.Remove(key);
        }
    }

    /// <summary>
    /// Pairs are written in the dictionary's enumeration order, joined by ';', with keys and values
    /// trimmed and a null value leaving just "key=".
    /// </summary>
    public override string ToString()
    {
        var s = new StringBuilder();
        foreach (var i in m_Properties)
        {
            var k = i.Key;
            var v = i.Value;

            if (s.Length > 0)
                s.Append(';');

            s.Append(k.Trim()).Append('=');

            if (v != null)
                s.Append(v.Trim());
        }

        return s.ToString();
    }

    /// <summary>
    /// A match is one of the listed names, an optional tamperinfo-dumpedge suffix, an optional
    /// "=value" stopping at ';' or '.', and then ';' or the end; ExplicitCapture leaves only the
    /// two named groups capturing.
    /// </summary>
    static EvaluateOnce<Regex> Regex => EvaluateOnce.Create(() => new Regex(
        "(?<extension_group>remsigcheck|progresscheck|proginfo|proggcinfo|progctorinfo|tamperinfo|sigcheck|tamperremove)" +
        "(?<environment_variable>tamperinfo-dumpedge)?" + @"(=([^;.]*))?($|;)",
        RegexOptions.Singleline | RegexOptions.ExplicitCapture | RegexOptions.Compiled));

    /// <summary>
    /// Null or whitespace input comes back untouched. Every match whose name equals group is
    /// removed whole. If that match has no suffix but the match just before it had one, that
    /// earlier suffix is removed too. Matches are found on the original string, while the removals
    /// go through StringEditor.
    /// </summary>
    public static string? RemoveMatchingSegments(string? s, string group)
    {
        if (string.IsNullOrWhiteSpace(s))
            return s;

        var e = new StringEditor(s);

        var match = Regex.Value.Match(s);
        Match? previousMatch = null;
        while (match.Success)
        {
            var extensionGroupName = match.Groups["extension_group"].Value;
            if (extensionGroupName == group)
            {
                e.Remove(match);

                if (previousMatch is not null && !match.Groups["environment_variable"].Success)
                {
                    var environmentVariableGroup = previousMatch.Groups["environment_variable"];
                    if (environmentVariableGroup.Success)
                        e.Remove(environmentVariableGroup);
                }
            }

            previousMatch = match;
            match = match.NextMatch();
        }

        return e.ToString();
    }
}
