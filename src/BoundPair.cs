/*
 * Keeps a metadata file reader and an assembly reader together with the reflector they came from.
 * The Get accessors call the reflector's bkdc before returning a value, while the Peek accessors,
 * hidden from editor browsing, return the stored value without that call.
 */
using System.ComponentModel;
using System.Diagnostics;

[Marker]
internal struct BoundPair
{
    private readonly IAssemblyReflector _engine;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly MetadataFileReader _entry;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly AssemblyReader _node;

    public BoundPair(IAssemblyReflector engine, MetadataFileReader entry, AssemblyReader node)
    {
        _engine = engine;
        _entry = entry;
        _node = node;
    }

    public MetadataFileReader GetFirstValue()
    {
        _engine.bkdc();
        return _entry;
    }

    public AssemblyReader GetSecondValue()
    {
        _engine.bkdc();
        return _node;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public MetadataFileReader PeekFirstValue()
    {
        return _entry;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public AssemblyReader PeekSecondValue()
    {
        return _node;
    }
}
