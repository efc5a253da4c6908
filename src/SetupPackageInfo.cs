/*
 * Wraps a setup package reference stored at construction; the version and the optional, nullable
 * architecture fields start unset.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Talrono.FX;
using Microsoft.VisualStudio.Setup.Configuration;

internal sealed partial class SetupPackageInfo : ProductInfo
{
	private ISetupPackageReference packageReference;

	private Version version;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Optional<Architecture?> architecture;

	public SetupPackageInfo(ISetupPackageReference packageReference)
	{
		this.packageReference = packageReference;
	}
}
