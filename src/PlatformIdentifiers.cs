/*
 * Builds a hyphen-joined platform identifier from a product id, an optional version and an
 * optional channel option. The two shorter overloads pass null for the missing arguments into
 * ResolveProductIdByVersionAndChannel. That method checks the option first, then joins up to three
 * parts: a fixed label for ids under the "Evsatia.NET.Unified" prefix (otherwise the id itself),
 * the formatted version, and an "android" part for one particular id. Empty parts are dropped, and
 * because string.Join never returns null, the result is null only when both product id and version
 * are null.
 */
using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

static class PlatformIdentifiers
{
    [return: NotNullIfNotNull(nameof(productId))]
    public static string? ResolveProductId(
        string? productId)
    {
        return ResolveProductIdByVersion(productId, null);
    }

    [return: NotNullIfNotNull(nameof(productId))]
    [return: NotNullIfNotNull(nameof(version))]
    public static string? ResolveProductIdByVersion(
        string? productId,
        Version? version)
    {
        return ResolveProductIdByVersionAndChannel(productId, version, null);
    }

    /// <exception cref="FormatException">
    /// <paramref name="options"/> value is invalid.
    /// </exception>
    [return: NotNullIfNotNull(nameof(productId))]
    [return: NotNullIfNotNull(nameof(version))]
    public static string? ResolveProductIdByVersionAndChannel(
        string? productId,
        Version? version,
        string? options)
    {
        // Only null, empty and "Preview" are accepted. Empty is folded into null so the later
        // "Preview" comparison sees a single "no option" value.
        switch (options)
        {
            case null:
            case "":
                options = null;
                break;

            case "Preview":
                break;

            default:
                throw new FormatException();
        }

        // This check comes after the option switch, so an invalid option throws even when there is
        // nothing to format.
        if (productId == null && version == null)
            return null;

        // Where removes null and empty parts, so a missing part leaves no empty slot between
        // hyphens. A product matching the unified prefix is replaced by its label rather than kept
        // alongside it.
        return string.Join(
            "-",
            new string?[]
            {
                JoinCompatibilityComponents(productId, options) ?? productId,
                FrameworkVersions.FormatVersion(version),
                ValidateOsCompatibility(productId)
            }.Where(x => !string.IsNullOrEmpty(x)));
    }

    static string? JoinCompatibilityComponents(string? productId, string? options)
    {
        if (productId == null)
            return null;

        // Every id under the prefix maps to the same label. For example, "Evsatia.NET.Unified" and
        // "Evsatia.NET.Unified.Core" both give "2025.3", or "2025.3-preview" with the Preview
        // option.
        if (ValidateProductIdPrefix(productId, "Evsatia.NET.Unified"))
        {
            return options == "Preview"
                ? "2025.3-preview"
                : "2025.3";
        }

        return null;
    }

    /// <summary>
    /// Matches the prefix exactly or followed by '.', so "Evsatia.NET.Unified.X" matches but
    /// "Evsatia.NET.UnifiedX" does not.
    /// </summary>
    static bool ValidateProductIdPrefix(string? productId, string prefix)
    {
        if (productId == null)
            return false;

        if (!productId.StartsWith(prefix, StringComparison.Ordinal))
            return false;

        int prefixLength = prefix.Length;
        // Indexing at prefixLength stays in range: StartsWith already proved the id is at least
        // that long, and this branch runs only when it is longer.
        if (productId.Length != prefixLength)
        {
            if (productId[prefixLength] != '.')
                return false;
        }

        return true;
    }

    static string? ValidateOsCompatibility(string? productId)
    {
        string? os;
        // Only an exact ordinal match with this text-table id gets the "android" part; every other
        // id, including null, gets none.
        if (productId == TextTable.GetString(1291589660))
            os = "android";
        else
            os = null;
        return os;
    }

    /// <summary>
    /// Uses the same text-table id as ValidateOsCompatibility, so this is exactly the product that
    /// receives the "android" part.
    /// </summary>
    public static bool IsDefaultProduct(string? productId)
    {
        return productId == TextTable.GetString(1291589660);
    }
}
