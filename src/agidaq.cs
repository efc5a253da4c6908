/// <summary>
/// Declares record types and typed table containers that take part in a visitor walk. Each record
/// holds plain numeric or handle fields, and its Accept passes the record itself to the host's
/// callback. Each table reports a fixed Kind number, calls the visitor with itself first, and then
/// lets its base class visit the contained rows. FragmentBase owns the row list, which starts null,
/// so InitializeStore or Populate must run before Accept or the indexer is used. Only ItemCount
/// handles the unset list, by returning 0.
/// </summary>
internal sealed class MethodRecord : ElementBase, IBinder
{
    public uint Version;

    public Location Location;

    public uint Offset;

    public PackedHandle Descriptor;

    public void Accept(
        IStatementVisitorHost a)
    {
        a.__n78e0ef1140a54eceaeda34d7(this);
    }
}

internal sealed class ManifestRecord : ElementBase, IBinder
{
    public uint StartOffset()
    {
        return startOffset;
    }

    public void StartOffset(uint a) => startOffset = a;

    private uint startOffset;

    public uint EndOffset()
    {
        return endOffset;
    }

    public void EndOffset(uint a) => endOffset = a;

    private uint endOffset;

    public void Accept(
        IStatementVisitorHost a)
    {
        a.__n78e0ef1140a54eceaeda34d7(this);
    }
}

internal sealed class ImplMapTable : SortableList<ImplMapRow>
{
    [System.Runtime.CompilerServices.SpecialName]
    public override int Kind() {
        return 12;
    }

    /// <summary>
    /// The visitor sees the table itself before base.Accept walks its rows, so table-level handling
    /// always precedes row handling.
    /// </summary>
    public override void Accept(IStatementVisitor a) {
        a.__n26b489c043d3cafc786ed267(this);
        base.Accept(a);
    }

}

internal sealed class SingleRefRecord : ElementBase, IBinder
{
    public uint Marker;

    public void Accept(
        IStatementVisitorHost a)
    {
        a.__n78e0ef1140a54eceaeda34d7(this);
    }
}

internal sealed class SmallRecord : ElementBase, IBinder
{
    public ArgumentKind Target;

    public uint Left;

    public uint Right;

    public void Accept(
        IStatementVisitorHost a)
    {
        a.__n78e0ef1140a54eceaeda34d7(this);
    }
}

internal sealed class ShaderEntry : FragmentBase<PlainRecord>
{
    [System.Runtime.CompilerServices.SpecialName]
    public override int Kind() {
        return 36;
    }

    public override void Accept(IStatementVisitor a) {
        a.__n26b489c043d3cafc786ed267(this);
        base.Accept(a);
    }

}

internal abstract class FragmentBase<
    T0> : IWidgetCount, IVisitable2
    where T0 : ElementBase, new()
{
    private NodeList<T0> items;
    public T0 this[System.Int32 a] {
        get {
            return items[a];
        } set {
            items[a] = value;
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public abstract int Kind();

    [System.Runtime.CompilerServices.SpecialName]
    public int ItemCount() {
        return items?.Count ?? 0;
    }

    public System.Collections.Generic.IList<T0> AsList() {
        return items;
    }

    protected NodeList<T0> Store() => items;

    /// <summary>
    /// A zero capacity uses the default NodeList constructor instead of asking for capacity 0.
    /// </summary>
    public void InitializeStore(int a) {
        if (a == 0)
            items = new();
        else
            items = new(a);
    }

    /// <summary>
    /// Fills a new list with one freshly constructed T0 per slot, so 3 gives three default rows,
    /// and replaces any earlier list only after filling it.
    /// </summary>
    public void Populate(int a) {
        var list = new NodeList<T0>(a);
        for (int i = 0; i < a; ++i)
            list.Add(new T0());
        items = list;
    }

    public virtual void Accept(IStatementVisitor a) {
        // The rows are visited through the object returned by the visitor's parameterless member,
        // not through the visitor itself.
        items.Accept(a.__n26b489c043d3cafc786ed267());
    }
}

internal sealed class MethodImplTable : SortableCollection<OrderedPair>
{
    [System.Runtime.CompilerServices.SpecialName]
    public override int Kind() {
        return 16;
    }

    public override void Accept(IStatementVisitor a) {
        a.__n26b489c043d3cafc786ed267(this);
        base.Accept(a);
    }

}

internal sealed class EffectEntry : FragmentBase<ComplexRecord2>
{
    [System.Runtime.CompilerServices.SpecialName]
    public override int Kind() {
        return 42;
    }

    public override void Accept(IStatementVisitor a) {
        a.__n26b489c043d3cafc786ed267(this);
        base.Accept(a);
    }

}

internal sealed class DecalEntry : FragmentBase<PositionedRecord>
{
    [System.Runtime.CompilerServices.SpecialName]
    public override int Kind() {
        return 49;
    }

    public override void Accept(IStatementVisitor a) {
        a.__n26b489c043d3cafc786ed267(this);
        base.Accept(a);
    }

}
