/*
 * Holds the shared state of a runtime target: its version, a name paired with a release version,
 * an environment flag value, an optional owner, and components looked up by interface. Path
 * resolution is left to subclasses through ResolveFor, and Resolve passes no architecture.
 * IsInTarget decides membership in one of two ways. A rooted path must start with the target's
 * framework name. For a relative path, each subpath of its directory is tested instead.
 */
using Talrono.FX.IO;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

abstract partial class RuntimeTarget : TargetBase
{
    public RuntimeTarget(Version version, string runtimeName, Version releaseVersion)
    {
        _Version = version;
        _RuntimeIdentifier = new VersionedName2(runtimeName, releaseVersion);
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string? _DisplayName;

    readonly Version _Version;

    readonly TargetHost _RuntimeIdentifier;

    NumberFlags _Environment;

    readonly TargetBase? _Owner;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    ServiceLocator4<IComponent> _Components;

    public abstract string GetFrameworkName();

    /// <summary>
    /// Computed on first access and cached, which holds because both the name and the version are
    /// readonly.
    /// </summary>
    public string DisplayName => _DisplayName ??= WindowsVersionNames.GetWindowsDisplayName(RuntimeIdentifier.Name, Version);

    public Version Version => _Version;

    public TargetHost RuntimeIdentifier => _RuntimeIdentifier;

    public virtual string Resolve(string? path) => ResolveFor(path, null);

    public abstract string ResolveFor(string? path, Architecture? architecture);

    public NumberFlags Environment => _Environment;

    public void SetEnvironment(NumberFlags environment)
    {
        _Environment = environment;
    }

    public TargetBase? Owner
    {
        get => _Owner;
        init => _Owner = value;
    }

    public virtual object? Tag => null;

    public T? GetComponent<T>() where T : class, IComponent => _Components.ResolveService<T>();

    internal void AddComponent(IComponent component)
    {
        // Registers the component under its interfaces, so GetComponent can later find it by any
        // of them.
        _Components.RegisterInterfaces(component);
    }

    protected static bool IsInTarget(string? path, TargetBase target, Architecture? architecture, Func<string?, string> transform)
    {
        // Null or empty paths never belong to a target.
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        if (Path.IsPathRooted(path))
        {
            return FileSystem.PathStartsWith(path, target.GetFrameworkName());
        }
        else
        {
            // The file name is dropped, so only the directory parts of a relative path are
            // matched.
            var tokens = FileSystem.EnumerateSubpaths(Path.GetDirectoryName(path)!);
            return tokens.Any(i => MatchesSubpath(i, target, architecture, transform));
        }
    }
}
