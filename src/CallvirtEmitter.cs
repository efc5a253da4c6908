/*
 * Matches Callvirt against the context's ajvc operand. Instead of the default node, it builds a
 * BooleanValue whose ydz is seeded with the source's bizu value cast to int.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class CallvirtEmitter : OpCodeMatcherBase
{
    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajvc;
    }

    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Callvirt;
    }

    protected override IlNode CreateNode(ValueSource source)
    {
        BooleanValue node = new BooleanValue();
        node.ydz((int)source.bizu());
        return node;
    }
}
