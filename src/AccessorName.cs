/// <summary>
/// The name record of an accessor entry.
/// </summary>
internal sealed class AccessorName
{
    public AccessorName(string name)
    {
        this.name = name;
    }

    readonly string name;
}
