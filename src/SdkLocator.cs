/*
 * Turns a path into a single SDK instance by resolving its file-system source and then taking the
 * one instance found there. ResolveOrThrow throws at each failure, while TryResolve returns null
 * once the arguments pass their null checks.
 */
using System.Collections.Generic;
using Talrono.FX;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Linq;

internal static partial class SdkLocator
{
    public static ISdk ResolveOrThrow(string path) => ResolveOrThrow(FileSystemView.Local, path);

    public static ISdk ResolveOrThrow(IReadOnlyFileSystemView view, string path)
    {
        ExceptionPolyfills.ThrowIfNull(view, StringTable4.Get(-661662821));
        ExceptionPolyfills.ThrowIfNull(path, StringTable4.Get(-661662802));

        // Made absolute here so the not-found message shows the full path.
        path = view.GetFullPath(path);

        // A missing source already throws ItemNotFoundException inside Resolve. When strict
        // probing yields no scalar instance, SdkNotFoundException is thrown instead.
        return
            VersionDirectories.GetInstances(FileSystemResolver.Resolve(view, path), ProbeOptions.Strict).ScalarOrDefault() ??
            throw new SdkNotFoundException(string.Format(StringTable4.Get(-661664353), path));
    }

    public static ISdk TryResolve(string path) => TryResolve(FileSystemView.Local, path);

    public static ISdk TryResolve(IReadOnlyFileSystemView view, string path)
    {
        ExceptionPolyfills.ThrowIfNull(view, StringTable4.Get(-661662821));
        ExceptionPolyfills.ThrowIfNull(path, StringTable4.Get(-661662802));

        FileSystemSource source = FileSystemResolver.Find(view, path);
        if (source == null)
            return null;

        // Both a null source and a null instance sequence give null instead of an exception.
        IEnumerable<ISdk> instances = EnumerateInstances(source);
        if (instances == null)
            return null;

        return instances.ScalarOrDefault();
    }
}
