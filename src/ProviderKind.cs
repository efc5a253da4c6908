using System;

/// <summary>
/// Which places an SDK search looks at and how it orders what it finds.
/// </summary>
[Flags]
enum ProviderKind
{
	None = 0,
	DynamicPath = 1,
	IgnoreProcessArchitecture = 2,
	IgnoreExecutableFlags = 4,
	IgnoreHost = 8,
	ExcludeEnvironment = 16,
	ExcludeProcess = 32,
	ExcludeHost = 64,
	ExcludePath = 128,

	/// <summary>
	/// Only the installations of the operating system: no variables, process or search path.
	/// </summary>
	OperatingSystem = ExcludeEnvironment | ExcludeProcess | ExcludeHost | ExcludePath
}
