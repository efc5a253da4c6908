using System;

/// <summary>
/// Reads and writes prefixed name/value header entries; formatting depends on the schema context
/// flags given at construction.
/// </summary>
internal sealed class HeaderParser
{
    readonly SchemaContextFlags contextFlags;

    public HeaderParser(SchemaContextFlags flags)
    {
        contextFlags = flags;
    }

    public string Format(string name, string value)
    {
        // In strict mode only the name is emitted and the value is ignored.
        if (contextFlags.StrictMode())
        {
            return StringTable4.GetString(-662108890) + name;
        }

        // A null value produces a name-only entry, which TryParse reads back with a null value.
        return
            value == null ? StringTable4.GetString(-662108879) + name : string.Format((IFormatProvider)StringUtil.invariantCulture, StringTable4.GetString(-661755377), name, value);
    }

    /// <summary>
    /// Parses a raw entry into a name and an optional value.
    /// In the event of name only, returns the value as null.
    /// </summary>
    /// <param name="raw"></param>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <returns>IsSuccess</returns>
    public bool TryParse(string raw, out string name,
        out string value)
    {
        return TryParse(raw, out name, out value, out _, false);
    }

    /// <summary>
    /// Parses a raw entry into a name and an optional value.
    /// In the event of name only, returns the value as null.
    /// </summary>
    /// <param name="raw"></param>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <param name="error"></param>
    /// <param name="generateError"></param>
    /// <returns>IsSuccess</returns>
    private bool TryParse(string raw,
        out string name, out string value, out string error, bool generateError)
    {
        name = null;
        value = null;
        error = null;

        // Parsing needs a prefix terminator; without one the entry is rejected and name, value and
        // error stay null unless an error was requested.
        int prefixEnd = StringUtil.IndexOfOrdinal(raw, StringTable4.GetString(-662220238));
        if (-1 == prefixEnd)
        {
            if (generateError)
            {
                error = string.Format(StringTable4.GetString(-661755358), StringTable4.GetString(-662220238), raw);
            }
            return false;
        }

        string prefix = raw.Substring(0, prefixEnd);
        // Only two prefixes are accepted, compared ordinally; the error message names only the
        // first.
        if (!StringUtil.EqualsOrdinal(prefix, StringTable4.GetString(-661755186))
            && !StringUtil.EqualsOrdinal(prefix, StringTable4.GetString(-661755182)))
        {
            if (generateError)
            {
                error = string.Format(StringTable4.GetString(-661755358), StringTable4.GetString(-661755186), raw);
            }
            return false;
        }

        int nameStart = prefixEnd + 1;
        // The name ends at the first match of this separator anywhere in the raw text, so it is
        // searched from the start, not from nameStart; if it is missing the whole remainder after
        // the prefix is the name and the value is null.
        int nameEnd = StringUtil.IndexOfOrdinal(raw, StringTable4.GetString(-662460395));
        if (-1 == nameEnd)
        {
            name = raw.Substring(nameStart);
            value = null;
            return true;
        }

        int nameLength = nameEnd - nameStart;
        name = raw.Substring(nameStart, nameLength);

        int assignmentStart = nameEnd + 1;

        // This separator is also searched from the start of the raw text, so the text between the
        // name separator and it must equal the expected assignment token exactly (ordinal), or
        // parsing fails.
        int valueSeparator = StringUtil.IndexOfOrdinal(raw, StringTable4.GetString(-662459247));
        if (valueSeparator < assignmentStart)
        {
            if (generateError)
            {
                error = string.Format(StringTable4.GetString(-661755358), StringTable4.GetString(-662459247), raw);
            }
            return false;
        }

        if (!StringUtil.EqualsOrdinal(raw.Substring(assignmentStart, valueSeparator - assignmentStart), StringTable4.GetString(-662403759)))
        {
            if (generateError)
            {
                error = string.Format(StringTable4.GetString(-661755154), StringTable4.GetString(-662403759),
                    raw);
            }
            return false;
        }

        // The value is everything after the separator and may be empty.
        value = raw.Substring(valueSeparator + 1);
        return true;
    }
}
