using System.Reflection.Emit;
using System.Runtime.CompilerServices;

/// <summary>
/// Rule for bitwise complement; the base class decides the node it builds.
/// </summary>
internal sealed class NotEmitter : OpCodeMatcherBase
{
    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajuz;
    }

    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Not;
    }
}
