using System;

/// <summary>
/// The flags of an AssemblyInfo, with the values of the metadata's assembly flags.
/// </summary>
[Flags]
internal enum AssemblyFlags
{
    None = 0,
    PublicKey = 0x0001,
    Retargetable = 0x0100
}
