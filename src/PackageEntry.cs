using System;

internal sealed partial class PackageEntry : ProductInstallation
{
	private PackageEntry(string name, string path, Version version)
		: base(name, path, version)
	{
		// Every package entry is created with the enabled feature already set.
		AddFeature(Feature.Enabled);
	}
}
