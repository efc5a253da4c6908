using System;

/// <summary>
/// Options of FrameworkDetection: <see cref="IncludeParents"/> also gives the older runtimes that
/// an installed one carries.
/// </summary>
[Flags]
enum QueryOptions
{
	None = 0,
	IncludeParents = 1
}
