/// <summary>
/// Fixed values: BuildPath always gives 9 and the default rank is always 0.
/// </summary>
class DotNetLocator : RuntimeLocator
{
    public override int BuildPath() => 9;

    public override int GetDefaultRank() => 0;
}
