/*
 * Supplies the short-form Bgt_S branch opcode to BranchRule, taking its operand from the context's
 * ajpy member.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class BgtSEmitter : BranchRule
{
    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Bgt_S;
    }

    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajpy;
    }
}
