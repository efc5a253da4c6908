/*
 * Passes the version to its base and defers another version value to EvaluateVersion, wrapped in
 * EvaluateOnce.
 */
using System;
using System.Diagnostics;
using Talrono.FX.Threading;

internal abstract partial class VersionedComponent : FrameworkInstall
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EvaluateOnce<Version> lazyVersion;

	public VersionedComponent(Version version)
		: base(version)
	{
		lazyVersion = new EvaluateOnce<Version>(EvaluateVersion);
	}
}
