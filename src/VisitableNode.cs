/*
 * Emitter node that holds public mutable data and passes itself to the dzb visitor's method
 * through Apply.
 */
using System.CodeDom;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class VisitableNode : EmitterBase
{
    public bool Flag;

    public int Count;

    public Bucket[] Buckets;

    public ValueNode Value;

    public MemberEntry[] Members;

    public override void Apply(dzb visitor)
    {
        visitor.__n77d5185598c5ef622ae351d7(this);
    }
}
