using System;

/// <summary>
/// Options that <see cref="RegexFilters"/> turns into <see cref="System.Text.RegularExpressions.RegexOptions"/>.
/// </summary>
[Flags]
enum RegexOptionsFlags
{
	None = 0,
	IgnoreCase = 1,
	Compiled = 2,
}
