using System;

/// <summary>
/// Options of SourceEnumeration: <see cref="ExcludeReserved"/> leaves out the reserved names.
/// </summary>
[Flags]
enum ListSource
{
	None = 0,
	ExcludeReserved = 1
}
