/*
 * Matches Conv_Ovf_I1 against the context's ajwo operand. Its node factory returns null in place
 * of the base default.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class ConvOvfI1Emitter : OpCodeMatcherBase
{
    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajwo;
    }

    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Conv_Ovf_I1;
    }

    protected override IlNode CreateNode(ValueSource source)
    {
        return null;
    }
}
