/*
 * Matches Castclass against the context's ajwb operand. Instead of the default node, it builds a
 * BooleanValue whose ydz is seeded with the source's bizu value cast to int.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class CastclassEmitter : OpCodeMatcherBase
{
    protected override ConfigEntry2 SelectOperand(EmitContext instr)
    {
        return instr.ajwb;
    }

    [SpecialName]
    protected override OpCode GetOpCode()
    {
        return OpCodes.Castclass;
    }

    protected override IlNode CreateNode(ValueSource source)
    {
        BooleanValue node = new BooleanValue();
        node.ydz((int)source.bizu());
        return node;
    }
}
