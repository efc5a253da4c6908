/*
 * Layout node that carries two independent pieces of mutable state, an active flag and a handler
 * text position. Both are exposed through plain getter and setter pairs and start as false and the
 * default position.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

internal sealed class HandlerState : LayoutNode, bbb
{
    private bool isActive;

    private TextPosition handler;

    public bool GetIsActive()
    {
        return this.isActive;
    }

    public void SetIsActive(bool value)
    {
        this.isActive = value;
    }

    [SpecialName]
    public TextPosition GetHandler()
    {
        return this.handler;
    }

    [SpecialName]
    public void SetHandler(TextPosition value)
    {
        this.handler = value;
    }
}
