/*
 * Parses optional strings into booleans, versions, cultures, byte arrays and target kinds, passing
 * null through as null or None. It also orders sequences by name only while a debugger is
 * attached, and builds an XmlReader that skips whitespace, comments and processing instructions.
 */
using Talrono.FX.Data.Encoding;
using Talrono.FX.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

static class StringParsers
{
    [return: NotNullIfNotNull("input")]
    public static bool? ParseNullableBool(string? input)
    {
        if (input is null)
            return null;
        else
            return bool.Parse(input);
    }

    [return: NotNullIfNotNull("input")]
    public static Version? ParseVersion(string? input)
    {
        if (input is null)
            return null;
        else
            return System.Version.Parse(input);
    }

    [return: NotNullIfNotNull("input")]
    public static CultureInfo? ParseCulture(string? input)
    {
        if (input is null)
            return null;

        // "Neutral" in any case maps to the invariant culture; other names go to GetCultureInfo,
        // which throws for names it does not know.
        if (input.Equals("Neutral", StringComparison.OrdinalIgnoreCase))
            return CultureInfo.InvariantCulture;

        return CultureInfo.GetCultureInfo(input);
    }

    [return: NotNullIfNotNull("input")]
    public static byte[]? ParseHexBytes(string? input)
    {
        if (input is null)
            return null;

        // The text "null" in any case gives an empty array rather than a null reference.
        if (input.Equals("null", StringComparison.OrdinalIgnoreCase))
            return [];

        // Any other text is decoded by Base16.
        return Base16.GetBytes(input);
    }

    /// <summary>
    /// Matching ignores case, so "wildcard" gives Wildcard; null gives None, and any other text,
    /// including an empty string, throws FormatException.
    /// </summary>
    public static TargetKind ParseTargetKind(string? input)
    {
        if (input is null)
            return TargetKind.None;

        if (input.Equals("Defined", StringComparison.OrdinalIgnoreCase))
            return TargetKind.Defined;

        if (input.Equals("Undefined", StringComparison.OrdinalIgnoreCase))
            return TargetKind.Undefined;

        if (input.Equals("Reference", StringComparison.OrdinalIgnoreCase))
            return TargetKind.Reference;

        if (input.Equals("Wildcard", StringComparison.OrdinalIgnoreCase))
            return TargetKind.Wildcard;

        if (input.Equals("Inherited", StringComparison.OrdinalIgnoreCase))
            return TargetKind.Inherited;

        throw new FormatException();
    }

    public static IEnumerable<T> OrderByName<T>(IEnumerable<T> a)
        where T : INamedItem
    {
        // Items are sorted case-insensitively by identity name only with a debugger attached;
        // otherwise the input is returned in its own order.
        if (Debugger.IsAttached)
            return a.OrderBy(x => x.GetIdentity().Name, StringComparer.OrdinalIgnoreCase);
        else
            return a;
    }

    public static IEnumerable<string> OrderByName(IEnumerable<string> a)
    {
        // Unlike the generic overload, this one sorts with the ordinal, case-sensitive comparer.
        if (Debugger.IsAttached)
            return a.Order(StringComparer.Ordinal);
        else
            return a;
    }

    public static XmlReader CreateXmlReader(Stream input)
    {
        return XmlReader.Create(
            input,
            new XmlReaderSettings
            {
                IgnoreWhitespace = true,
                IgnoreComments = true,
                IgnoreProcessingInstructions = true
            });
    }
}
