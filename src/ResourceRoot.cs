/// <summary>
/// The base of the resources that the metadata writer lays out, with their header (the name).
/// </summary>
internal abstract class ResourceRoot
{
    readonly ResourceInfo info = new ResourceInfo();

    public ResourceInfo GetInfo() => info;

    internal sealed class ResourceInfo
    {
        public string Name;
    }
}
