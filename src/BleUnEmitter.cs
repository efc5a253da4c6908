/*
 * Supplies the long-form Ble_Un branch opcode to BranchRule, taking its operand from the context's
 * ajou member.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class BleUnEmitter : BranchRule
{
    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Ble_Un;
    }

    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajou;
    }
}
