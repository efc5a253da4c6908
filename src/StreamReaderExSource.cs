/// <summary>
/// Holds a TreeNode5 and a ChildNode3 given to the constructor, which passes null to the base, and
/// both can be replaced later through the setters.
/// </summary>
sealed class StreamReaderExSource : ChildNode3
{
    public StreamReaderExSource(TreeNode5 first, ChildNode3 second) : base(null)
    {
        SetFirst(first);
        SetSecond(second);
    }

    TreeNode5 _first;
    ChildNode3 _second;

    public TreeNode5 GetFirst() => _first;

    public void SetFirst(TreeNode5 value)
    {
        _first = value;
    }

    public ChildNode3 GetSecond() => _second;

    public void SetSecond(ChildNode3 value)
    {
        _second = value;
    }
}
