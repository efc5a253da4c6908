/*
 * Resolves runtime file paths through an injected resolver, probing a runtimes subfolder first for
 * bare file names.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Talrono.FX.IO;

sealed class RuntimeLocator3 : RuntimeVersionProvider
{
    public RuntimeLocator3(Version version, IPathResolver2 resolver) : base(version)
    {
        m_Resolver = resolver;
    }

    readonly IPathResolver2 m_Resolver;

    public override string Name => m_Resolver.FileName;

    /// <summary>
    /// A bare name such as "lib.so" has an empty directory part, so "runtimes/lib.so" is mapped
    /// first and returned if it exists. Otherwise, and for null or paths with a directory, the path
    /// is mapped as given.
    /// </summary>
    public override string? FindRuntimePath(string? filePath, Architecture? processorArchitecture)
    {
        if (filePath is not null &&
            string.IsNullOrEmpty(Path.GetDirectoryName(filePath)))
        {
            var path = TryMap(Path.Combine("runtimes", filePath), processorArchitecture);
            if (PathPolyfills.Exists(path))
                return path;
        }

        return TryMap(filePath, processorArchitecture);
    }

    string? TryMap(string? filePath, Architecture? processorArchitecture)
        => m_Resolver.TryMap(filePath, processorArchitecture);
}
