/*
 * Models a package as a name with an optional version, created only through factory methods and
 * parse routines that turn text into a NameVersionPair and then wrap it. Parsing picks a format
 * code: an explicit one-letter format, or, when none is given, 'C' for input containing a comma
 * and 'S' otherwise. Short input is then canonicalized through the alias table. Parse throws
 * FormatException on failure, while TryParse and ParseOrDefault return null. Formatting maps the
 * same letters back to canonical, long, short or display text.
 */
using Talrono.FX;
using Talrono.FX.Memory;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;

#pragma warning disable CA1716

[ImmutableObject(true)]
internal sealed partial record PackageId : IFormattable, IEquatable<PackageId>
{
    #region Constructors

    /// <summary>
    /// Private, so instances arise only from the Create, Build and Parse paths.
    /// </summary>
    PackageId(in NameVersionPair model)
    {
        name = model.Name;
        Version = model.Version;
    }

    #endregion

    #region Build

    internal static PackageId? Create(string name, Version? version, bool throwOnError)
    {
        var model = new NameVersionPair(name, version);
        // Returns null when validation reports failure, so throwOnError decides whether a bad name
        // raises an exception or just yields no instance.
        if (!model.Validate(throwOnError))
            return null;
        return new(model);
    }

    static NameVersionPair MakeValid(in NameVersionPair model)
    {
        // A failed alias lookup falls back to the unchanged model, and the result is then
        // validated with throwOnError true.
        var r = KnownAliases.Canonicalize(model, false) ?? model;
        r.Validate(true);
        return r;
    }

    [return: NotNullIfNotNull(nameof(model))]
    static PackageId? Build(in NameVersionPair? model)
    {
        if (model is { } r)
            return new(r);
        else
            return null;
    }

    [return: NotNullIfNotNull(nameof(input))]
    public static PackageId? Parse(string? input)
    {
        if (input == null)
            return null;

        return Parse(input.AsSpan());
    }

    public static PackageId Parse(ReadOnlySpan<char> input)
    {
        var model = ParseModel(input, default);
        return new(model);
    }

    [return: NotNullIfNotNull(nameof(input))]
    public static PackageId? Parse(string? input, string format)
    {
        ExceptionPolyfills.ThrowIfNull(format, StringTable4.GetString(-662446143));

        if (input == null)
            return null;

        return Parse(input.AsSpan(), format.AsSpan());
    }

    public static PackageId Parse(ReadOnlySpan<char> input, ReadOnlySpan<char> format)
    {
        // Swaps a default span for the empty string's span, so GetFormatCode reads it as an
        // explicit empty format, which maps to '\0' and fails, rather than as no format, which
        // would trigger comma-based detection.
        if (format == default(ReadOnlySpan<char>))
            format = string.Empty.AsSpan();

        var model = ParseModel(input, format);
        return new(model);
    }

    public static bool TryParse(
        [NotNullWhen(true)] string? input,
        [NotNullWhen(true)] out PackageId? result)
    {
        return TryParse(input.AsSpan(), out result);
    }

    public static bool TryParse(
        ReadOnlySpan<char> input,
        [NotNullWhen(true)] out PackageId? result)
    {
        var c = ParseOrDefault(input);
        result = c;
        return c != null;
    }

    public static PackageId? ParseOrDefault(string? input)
    {
        return ParseOrDefault(input.AsSpan());
    }

    public static PackageId? ParseOrDefault(ReadOnlySpan<char> input)
    {
        // A null or empty string arrives here as an empty span and yields null without any
        // parsing.
        if (input.IsEmpty)
            return null;

        var model = TryParseModel(input, default, false);
        return Build(model);
    }

    public static bool TryParse(
        [NotNullWhen(true)] string? input,
        [NotNullWhen(true)] string? format,
        [NotNullWhen(true)] out PackageId? result)
    {
        return TryParse(input.AsSpan(), format.AsSpan(), out result);
    }

    public static bool TryParse(
        ReadOnlySpan<char> input,
        ReadOnlySpan<char> format,
        [NotNullWhen(true)] out PackageId? result)
    {
        var v = ParseOrDefault(input, format);
        result = v;
        return v != null;
    }

    public static PackageId? ParseOrDefault(string? input, string? format)
    {
        return ParseOrDefault(input.AsSpan(), format.AsSpan());
    }

    public static PackageId? ParseOrDefault(ReadOnlySpan<char> input, ReadOnlySpan<char> format)
    {
        // An empty format, including a null format string, yields null instead of falling back to
        // kind detection.
        if (input.IsEmpty || format.IsEmpty)
            return null;

        var model = TryParseModel(input, format, false);
        return Build(model);
    }

    static NameVersionPair ParseModel(ReadOnlySpan<char> input, ReadOnlySpan<char> format)
    {
        var model = TryParseModel(input, format, true);
        // Covers a parser that returned no model even though throwOnError was true.
        if (!model.HasValue)
            throw new FormatException(StringTable4.GetString(-661673907));
        return model.GetValueOrDefault();
    }

    static NameVersionPair? TryParseModel(ReadOnlySpan<char> input, ReadOnlySpan<char> format, bool throwOnError)
    {
        // For example, input "x, 1.0" with no format gives 'C' because of the comma; format "l"
        // gives 'L'; format "CL" gives '\0' and lands in the default case.
        switch (GetFormatCode(input, format))
        {
            case 'C':
                return PackageParser.ParseCanonical(input, throwOnError);
            case 'L':
                return PackageParser.ParseLong(input, throwOnError);
            case 'S':
                return KnownAliases.Canonicalize(PackageParser.ParseShort(input, throwOnError), throwOnError);
            // 'D' is valid for formatting but has no parser, so here it fails like an unknown
            // format.
            case 'D':
                if (throwOnError)
                    throw new FormatException(StringTable4.GetString(-661673972));
                break;
            default:
                if (throwOnError)
                    throw new FormatException(string.Format(StringTable4.GetString(-661669900), format.ToString()));
                break;
        }
        return null;
    }

    internal static char GetFormatCode(ReadOnlySpan<char> input, ReadOnlySpan<char> format)
    {
        if (format == default(ReadOnlySpan<char>))
            return GetKindCode(input);

        // Only one-letter formats are recognised, case-insensitively; longer or empty formats
        // return '\0'.
        if (format.Length == 1)
            return char.ToUpperInvariant(format[0]);
        return '\0';
    }

    internal static char GetKindCode(ReadOnlySpan<char> input)
    {
        if (ReadOnlySpanPolyfills.Contains(input, ','))
            return 'C';
        return 'S';
    }

    #endregion

    #region Name

    /// <summary>
    /// Although private, this field takes part in the record's generated equality alongside
    /// Version.
    /// </summary>
    readonly string name;

    public string GetName() => name;

    #endregion

    #region Version

    public Version? Version { get; init; }

    #endregion

    #region Formatting

    public string GetDisplayString()
    {
        // FormatDisplay may return null, in which case the canonical text from ToString is used.
        return PackageFormatter.FormatDisplay(this) ?? ToString();
    }

    public override string ToString() => FormatWith(null);

    /// <summary>
    /// The format provider is ignored; only the format string selects the output.
    /// </summary>
    public string ToString(string? format, IFormatProvider? formatProvider) => FormatWith(format);

    public string FormatWith(string? format)
    {
        if (string.IsNullOrEmpty(format))
            return PackageFormatter.FormatCanonical(this);

        switch (format!.Length == 1 ? char.ToUpperInvariant(format[0]) : '\0')
        {
            case 'C':
                return PackageFormatter.FormatCanonical(this);
            case 'L':
                return PackageFormatter.FormatLong(this);
            case 'S':
                // Short output formats the model returned by KnownAliases.Abbreviate, not this
                // instance's own name and version.
                var model = KnownAliases.Abbreviate(this).Value;
                return PackageFormatter.FormatShort(model);
            case 'D':
                return GetDisplayString();
            default:
                throw new FormatException(string.Format(StringTable4.GetString(-661669900), format));
        }
    }

    bool PrintMembers(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack when called
        // under deep recursion.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringTable4.GetString(-661671127));
        builder.Append(GetName());
        builder.Append(StringTable4.GetString(-661671107));
        builder.Append(Version);
        builder.Append(StringTable4.GetString(-662494470));
        builder.Append(GetDisplayString());
        return true;
    }

    #endregion

    #region Nested types

    static partial class KnownAliases
    {
        static readonly Dictionary<string, string> aliasToName;
        static readonly Dictionary<string, string> nameToAlias;

        static KnownAliases()
        {
            // Alias keys compare without regard to case, while canonical-name keys compare
            // exactly.
            aliasToName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            nameToAlias = new Dictionary<string, string>(StringComparer.Ordinal);

            Register(StringTable4.GetString(-661670817), StringTable4.GetString(-661984314));
            Register(StringTable4.GetString(-661670807), StringTable4.GetString(-661670987));
            Register(StringTable4.GetString(-661670809), StringTable4.GetString(-661670795));
            Register(StringTable4.GetString(-661670885), StringTable4.GetString(-661670845));
            Register(StringTable4.GetString(-661670889), StringTable4.GetString(-661980992));
        }
    }

    readonly partial struct NameVersionPair
    {
        public NameVersionPair(string name, Version? version)
        {
            // The name must be non-null; the version may be null.
            ExceptionPolyfills.ThrowIfNull(name, StringTable4.GetString(-662214186));

            Name = name;
            Version = version;
        }

        public string Name { get; init; }

        public Version? Version { get; init; }
    }

    #endregion
}
