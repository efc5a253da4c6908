/// <summary>
/// The base of the named manifest resources that the metadata writer lays out, with their
/// visibility.
/// </summary>
internal abstract class ManagedMethodBase
{
    protected ManagedMethodBase(string name, NameSource flags)
    {
        this.name = name;
        this.flags = flags;
    }

    protected readonly string name;

    protected readonly NameSource flags;
}
