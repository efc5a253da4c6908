using System;

/// <summary>
/// The first byte of a metadata signature (ECMA-335 II.23.2.3): the calling convention in the low
/// four bits, the generic and this flags above them.
/// </summary>
[Flags]
enum CallConvFlags : byte
{
	Default = 0x00,
	VarArg = 0x05,
	Field = 0x06,
	Mask = 0x0F,
	Generic = 0x10,
	HasThis = 0x20,
	ExplicitThis = 0x40,
}
