/*
 * Builds a dotted label from a product id and a semantic version. Ids under the org.talrono.GS
 * prefix become GS5 for major 5 and up, or GS4 otherwise, and other ids pass through. The
 * formatted version follows after a dot, and null when both inputs are null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Talrono.FX.Versioning;

internal static class ProductIdentity
{
    [return: NotNullIfNotNull(nameof(productId))]
    [return: NotNullIfNotNull(nameof(version))]
    public static string? FormatProductVersion(string? productId, SemanticVersion? version)
    {
        if (productId is null && version == default)
            return null;

        // Null parts are removed by the Where before joining, so a missing id or version leaves no
        // stray dot; org.talrono.GS.x with major 5 starts the label with GS5.
        return
            string.Join(
                ".",
                new string?[] { TryGetEazFrameworkGenerationMoniker(productId, version) ?? productId, FrameworkVersions.FormatSemanticVersion(version) }
                .Where(x => x is not null));
    }

    static string? TryGetEazFrameworkGenerationMoniker(string? productId, SemanticVersion? version)
    {
        if (HasProductId(productId, "org.talrono.GS"))
        {
            // A null version makes the Major lookup null, which the pattern rejects, so it falls
            // through to GS4.
            if (version?.Major is >= 5)
                return "GS5";
            else
                return "GS4";
        }

        return null;
    }

    static bool HasProductId([NotNullWhen(true)] string? productId, string idSampleValue)
    {
        if (productId is null)
            return false;

        if (!productId.StartsWith(idSampleValue, StringComparison.Ordinal))
            return false;

        int length = idSampleValue.Length;
        // The prefix must end at a dot or at the end of the string, so "org.talrono.GSX" does
        // not match.
        if (productId.Length != length && productId[length] != '.')
            return false;

        return true;
    }
}
