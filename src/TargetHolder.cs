/// <summary>
/// Layout node that holds one mutable ElementNode target through a getter and setter pair.
/// </summary>
internal sealed class TargetHolder : LayoutNode
{
    private ElementNode target;

    public ElementNode GetTarget()
    {
        return this.target;
    }

    public void SetTarget(ElementNode value)
    {
        this.target = value;
    }
}
