/*
 * Builds a directory-tree version locator for an install root, and throws on a null root.
 */
using Talrono.FX;

static class ManifestReader
{
    public static IVersionLocator CreateProvider(IInstallRoot root)
    {
        ExceptionPolyfills.ThrowIfNull(root, ResourceStrings.Get(-939557340));
        return new DirectoryTree(root);
    }
}
