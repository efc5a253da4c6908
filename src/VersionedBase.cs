/*
 * Supplies native paths for a runtime version by forwarding to an IPathResolver2. NativePath is
 * the resolver's default directory, and ResolveNativePath passes its arguments to GetPath.
 */
using System;
using System.Runtime.InteropServices;

abstract class VersionedBase : RuntimeVersionProvider
{
    readonly IPathResolver2 _resolver;

    protected VersionedBase(Version version, IPathResolver2 resolver) : base(version)
    {
        _resolver = resolver;
    }

    public override string NativePath => _resolver.DefaultPath;

    public override string ResolveNativePath(string? fileNameExtension, Architecture? architecture)
    {
        var v = _resolver;
        var fne = fileNameExtension;
        var arch = architecture;
        return v.GetPath(fne, arch);
    }
}
