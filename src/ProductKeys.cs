/*
 * Builds an artifact key by joining a product id and a version with the artifact separator,
 * skipping whichever one is null and returning null when both are.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

static class ProductKeys
{
    [return: NotNullIfNotNull(nameof(productId))]
    [return: NotNullIfNotNull(nameof(version))]
    public static string? JoinProductVersion(string? productId, Version? version)
    {
        if (productId == null && version == null)
            return null;

        static string? GetRuntimeIdString(string? productId, Version? version)
        {
            if (productId == null)
                return null;

            // For dotnet-host ids, a runtime identifier replaces the id: major version 5 or above
            // gives "linux-$ARCH", while a lower or null version gives "linux-x64"; for example
            // ("dotnet-host", 6.0) joins "linux-$ARCH" and "6.0".
            if (IsProductId(productId, "dotnet-host"))
            {
                if (version?.Major >= 5)
                    return "linux-$ARCH";
                else
                    return "linux-x64";
            }

            return null;
        }

        string?[] items =
        [
            GetRuntimeIdString(productId, version) ?? productId,
            version?.ToString()
        ];

        return string.Join(BinaryArtifacts.ArtifactIdSeparator, items.Where(x => x != null));
    }

    static bool IsProductId([NotNullWhen(true)] string? id, string productPrefix)
    {
        if (id == null)
            return false;

        if (!id.StartsWith(productPrefix, StringComparison.Ordinal))
            return false;

        int productPrefixIndex = productPrefix.Length;

        // Accepts an exact match or the prefix followed by a dot, so "dotnet-host.x" matches but
        // "dotnet-hosting" does not.
        if (id.Length != productPrefixIndex && id[productPrefixIndex] != '.')
            return false;

        return true;
    }
}
