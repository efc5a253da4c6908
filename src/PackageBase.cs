using System;

/// <summary>
/// A package that an install location belongs to (<see cref="PackageIdentity2"/>): its version.
/// </summary>
interface PackageBase
{
	Version Version { get; }
}
