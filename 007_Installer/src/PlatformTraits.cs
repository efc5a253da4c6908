/// <summary>
/// Fixed answers: BuildPath is always 14 and the default rank is always 0.
/// </summary>
internal class PlatformTraits : FixedSettings
{
    public override int BuildPath( )
    {
        return 14;
    }

    public override int GetDefaultRank( )
    {
        return 0;
    }
}
