/*
 * Masks implementation flags to isolate either the code-type bits or the managed bits, with each
 * helper inlined aggressively.
 */
using System.Runtime.CompilerServices;

static class FlagExtensions
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ImplementationFlags GetKindBits(this ImplementationFlags a)
    {
        return a & ImplementationFlags.CodeTypeMask;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ImplementationFlags GetFlagBit(this ImplementationFlags a)
    {
        return a & ImplementationFlags.ManagedMask;
    }
}
