/// <summary>
/// Holds a record sequence and a Node2 value, read and replaced through plain get and set methods.
/// </summary>
sealed class ContextHolder2 : ContextBase
{
    IRecordSequence session;

    Node2 options;

    public IRecordSequence GetSession() => session;

    public void SetSession(IRecordSequence value)
    {
        session = value;
    }

    public Node2 GetOptions() => options;

    public void SetOptions(Node2 value)
    {
        options = value;
    }
}
