/*
 * Package identity whose Name and Version are set once by the constructor.
 */
using System;

sealed class PackageIdentity2 : PackageBase
{
    public PackageIdentity2(string packageId, Version version)
    {
        Name = packageId;
        Version = version;
    }

    public string Name { get; }

    public Version Version { get; }
}
