using System;
using System.Runtime.InteropServices;

internal sealed partial class ShellLauncher
{
	/// <summary>
	/// The per-user UserChoice association key exists from Windows Vista (6.0) on.
	/// </summary>
	static bool IsUserChoiceSupported() =>
		RuntimeInformation.IsOSPlatform(OSPlatform.Windows) &&
		Environment.OSVersion.Version.Major >= 6;
}
