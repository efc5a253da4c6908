using System;
using System.IO;

/// <summary>
/// Points Mono's machine registry at a scratch folder for the whole test run (Mono reads
/// MONO_REGISTRY_PATH once, on the first use of the machine hive).
/// </summary>
static class ScratchRegistry
{
	public static readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));

	public static void Use()
	{
		if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") != Path)
		{
			Directory.CreateDirectory(Path);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path);
		}
	}
}
