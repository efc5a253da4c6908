using System;

/// <summary>
/// The modifier bits of a CardCode, held in its high four bits.
/// </summary>
[Flags]
internal enum ModifierCode : byte
{
    None = 0,
    Primary = 0x10,
    Secondary = 0x20,
    Extended = 0x40
}
