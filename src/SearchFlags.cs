using System;

/// <summary>
/// Options of the ReleaseCatalog searches.
/// </summary>
[Flags]
enum SearchFlags
{
	None = 0
}
