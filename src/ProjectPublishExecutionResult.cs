using System;
using System.Diagnostics;
using Talrono.FX.Threading;

internal sealed partial class PackageEntry : ProductInstallation
{
	private PackageEntry(string name, string path, Version version)
		: base(name, path, version)
	{
		// Every package entry is created with the enabled feature already set.
		AddFeature(Feature.Enabled);
	}
}
internal abstract partial class VersionedComponent : FrameworkInstall
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EvaluateOnce<Version> lazyVersion;

	public VersionedComponent(Version version)
		: base(version)
	{
		// The version is evaluated once, on first access, rather than in the constructor.
		lazyVersion = new EvaluateOnce<Version>(EvaluateVersion);
	}
}
