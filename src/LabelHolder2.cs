/*
 * Layout node that stores one mutable label string, which is null until it is set.
 */
using System.Reflection.Emit;

internal sealed class LabelHolder2 : LayoutNode
{
    private string label;

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string value)
    {
        this.label = value;
    }
}
