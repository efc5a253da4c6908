using System;

/// <summary>
/// Marks of a platform version beside its numbers: a preview release, an archived one.
/// </summary>
[Flags]
enum ReleaseChannel
{
	None = 0,
	Preview = 1,
	Archive = 2,
}
