using System;

/// <summary>
/// How version directories are enumerated: <see cref="Direct"/> checks only the fixed child folder
/// of each entry; <see cref="Directories"/> asks for directory entries.
/// </summary>
[Flags]
enum EnumerationFlags
{
	None = 0,
	Direct = 1,
	Directories = 2
}
