/*
 * Matches Stelem_I8 against the context's ajpv operand. Its node factory returns null in place of
 * the base default.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class StelemI8Emitter : OpCodeMatcherBase
{
    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajpv;
    }

    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Stelem_I8;
    }

    protected override IlNode CreateNode(ValueSource source)
    {
        return null;
    }
}
