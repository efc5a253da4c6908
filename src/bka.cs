/// <summary>
/// The name record of an accessor entry.
/// </summary>
internal sealed class bka
{
    public bka(string name)
    {
        this.name = name;
    }

    readonly string name;
}
