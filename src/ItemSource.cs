using System;

/// <summary>
/// Options of EnumerationHelper: <see cref="IncludeReserved"/> keeps the reserved names;
/// <see cref="Users"/> asks for the registry roots of the users.
/// </summary>
[Flags]
enum ItemSource
{
	None = 0,
	IncludeReserved = 1,
	Users = 2
}
