/*
 * Install descriptor whose path lookup can fall back to a second ToolInstallation when the base
 * descriptor's path does not exist on disk.
 */
using System;
using System.Runtime.InteropServices;
using Talrono.FX.IO;

internal sealed class FallbackInstallDescriptor : InstallDescriptor
{
    private ToolInstallation? m_Fallback;

    public FallbackInstallDescriptor(string path, Version version, Architecture architecture, ToolInstallation? fallback, object? tag) :
        base(path, version, architecture, tag)
    {
        m_Fallback = fallback;
    }

    /// <summary>
    /// Prefers the base path if it exists, then the fallback's path if that exists; when neither
    /// exists, the base path is returned rather than the fallback's.
    /// </summary>
    public override string GetPath(string? path)
    {
        string result = base.GetPath(path);
        if (PathPolyfills.Exists(result))
            return result;

        var fallback = Fallback;
        if (fallback != null)
        {
            string fallbackResult = fallback.GetPath(path);
            if (PathPolyfills.Exists(fallbackResult))
                return fallbackResult;
        }

        return result;
    }

    public override ToolInstallation? Fallback => m_Fallback;
}
