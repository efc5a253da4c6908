/// <summary>
/// Fixed values: the major version always is 9 and the default rank is always 0.
/// </summary>
class DotNetLocator : RuntimeLocator
{
    public DotNetLocator(ExecutionState kind) : base(kind) { }

    public override int GetMajorVersion() => 9;

    public override int GetDefaultRank() => 0;
}
