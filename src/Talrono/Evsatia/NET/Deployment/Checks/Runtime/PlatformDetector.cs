using System;
using System.Linq;
using Talrono.FX.Math.Intervals;

namespace Talrono.Evsatia.NET.Deployment.Checks.Runtime
{
	/// <summary>
	/// Finds the runtime platform that the product installs into: the newest installed .NET Framework.
	/// </summary>
	static class PlatformDetector
	{
		/// <summary>
		/// Null when no framework is installed.
		/// </summary>
		public static RuntimeTarget? GetPlatform()
		{
			var entry = FrameworkDetection.Enumerate(ValueInterval.Infinite<Version>(), QueryOptions.None).FirstOrDefault();
			if (entry == null)
				return null;

			var version = entry.Configuration.Version;
			return new RuntimeTarget(version, ".NET Framework " + version);
		}
	}
}
