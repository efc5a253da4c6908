/*
 * Builds a child node with a null base argument, storing the given context and reference through
 * setters.
 */
using System.Runtime.CompilerServices;

sealed partial class LiteralNode : ChildNode3
{
    object m_Reference;
    Argument m_Context;

    public LiteralNode(Argument context, object reference)
        : base(null)
    {
        SetContext(context);
        SetReference(reference);
    }
}
