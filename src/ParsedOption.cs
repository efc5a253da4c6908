/// <summary>
/// Immutable value holding an option's name, enabled flag and order, set once by the constructor,
/// which takes the flag before the order.
/// </summary>
[Marker]
internal struct ParsedOption
{
    private readonly string name;
    private readonly int order;
    private readonly bool isEnabled;

    public ParsedOption(string name, bool isEnabled, int order)
    {
        this.name = name;
        this.isEnabled = isEnabled;
        this.order = order;
    }

    public string GetName()
    {
        return name;
    }

    public int GetOrder()
    {
        return order;
    }

    public bool IsEnabled()
    {
        return isEnabled;
    }
}
