using System;

/// <summary>
/// How a tool location was found; <see cref="Environment"/> marks a tool taken from the search path.
/// </summary>
[Flags]
enum ProbeFlags
{
	None = 0,
	Environment = 1
}
