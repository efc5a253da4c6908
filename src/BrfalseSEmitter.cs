/*
 * Supplies the short-form Brfalse_S branch opcode to BranchRule, taking its operand from the
 * context's ajwm member.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class BrfalseSEmitter : BranchRule
{
    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Brfalse_S;
    }

    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajwm;
    }
}
