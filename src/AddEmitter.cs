/*
 * Pairs the Add opcode with the operand read from the context's ajts member, keeping the base node
 * creation.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class AddEmitter : OpCodeMatcherBase
{
    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajts;
    }

    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Add;
    }
}
