using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Talrono.FX.Math.Intervals;

// The rest of ReleaseCatalog (src/ReleaseCatalog.cs, .RegisteredReleases.cs): reading a release from
// its registry key.
static partial class ReleaseCatalog
{
	private static partial class ReleaseHolder
	{
		public static partial class ReleaseLookup
		{
			/// <summary>
			/// The registered releases; a release carries no version of its own, so every range
			/// takes it.
			/// </summary>
			public static IEnumerable<IReleaseInfo> Enumerate(Interval<Version> versions, SearchFlags flags) => EnumerateReleases();

			/// <summary>
			/// A release is registered with its folder ("InstallationDirectory") and the full path of
			/// its executable (the key's default value); without both, or with a folder that is gone,
			/// the key gives no release.
			/// </summary>
			static IReleaseInfo? ReadRelease(RegistryKey key)
			{
				if (key.GetValue("InstallationDirectory") is not string directory ||
					key.GetValue(null) is not string executable ||
					!Directory.Exists(directory))
				{
					return null;
				}

				return new RelativeToolPath(directory, Path.Combine(directory, executable));
			}
		}
	}
}
