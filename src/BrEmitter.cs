/*
 * Supplies the long-form unconditional Br opcode to BranchRule, taking its operand from the
 * context's ajse member.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class BrEmitter : BranchRule
{
    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Br;
    }

    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajse;
    }
}
