/*
 * Pairs the Conv_R8 opcode with the operand read from the context's ajrb member, keeping the base
 * node creation.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class ConvR8Emitter : OpCodeMatcherBase
{
    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajrb;
    }

    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Conv_R8;
    }
}
