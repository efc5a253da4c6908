/// <summary>
/// Base serializer whose WriteField does nothing unless a subclass overrides it.
/// </summary>
internal abstract class SerializerBase
{
    public virtual void WriteField(string name, Visitor visitor)
    {
    }
}
