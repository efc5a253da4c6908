/*
 * Bit flags for processing that combine with bitwise OR.
 */
using System;

[Flags]
internal enum ProcessOptions
{
	None = 0,
	Compress = 1,
	Encrypt = 2,
	Satellites = 4,
	PostProcess = 8,
	DisableFileAutoDeletion = 0x10,
	LoadFromFile = 0x20,
	ImmediateLoad = 0x40,
	Log = 0x80,
	/// <summary>
	/// The order differs from ResolutionFlags, where Exclude is 8, so no single shift maps these
	/// four onto it.
	/// </summary>
	ExpandedByMask = 0x100,
	Exclude = 0x200,
	Discarded = 0x400,
	Resolved = 0x800
}
