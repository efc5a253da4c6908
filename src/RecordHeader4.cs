/// <summary>
/// Holds a name, a ContentKind owner and an Extra value behind getter and setter pairs that store
/// whatever they are given, unchecked.
/// </summary>
internal sealed class RecordHeader4
{
    private string name;
    private ContentKind owner;
    private Extra extra;

    public string Name() => name;
    public void SetName(string a) => name = a;

    public ContentKind Owner() => owner;
    public void SetOwner(ContentKind a) => owner = a;

    public Extra Extra() => extra;
    public void SetExtra(Extra a) => extra = a;
}
