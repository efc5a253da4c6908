using System;

/// <summary>
/// The implementation flags of a method, with the bits of System.Reflection.MethodImplAttributes:
/// the code type (IL, native, runtime) in the two low bits, managed or unmanaged in the third.
/// </summary>
[Flags]
internal enum ImplementationFlags
{
    CodeTypeMask = 0x0003,
    ManagedMask = 0x0004
}
