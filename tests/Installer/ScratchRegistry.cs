using System;
using System.IO;

/// <summary>
/// Points Mono's machine registry at a scratch folder unless the run already did
/// (tests/run.sh sets MONO_REGISTRY_PATH). Mono reads the variable once, on the first use of the
/// machine hive.
/// </summary>
static class ScratchRegistry
{
	public static void Use()
	{
		if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
		{
			var path = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", path);
		}
	}
}
