using System.Collections.Generic;

/// <summary>
/// The paths a FileLocator looks at, which each kind of locator gives: the preferred file, the
/// primary paths and the fallback paths (both relative to the application directory).
/// </summary>
internal abstract partial class FileLocator
{
    protected abstract string GetPreferredFile();

    protected abstract IEnumerable<string> GetPrimaryPaths();

    protected abstract IEnumerable<string> GetFallbackPaths();
}
