using System;
using System.Globalization;

/// <summary>
/// The culture that the markup values are parsed and written in (Point3D.Parse and the
/// collections of points).
/// </summary>
internal static class UriResolution
{
	public static IFormatProvider GetInvariantCulture()
	{
		return CultureInfo.InvariantCulture;
	}
}
