/// <summary>
/// Fixed answers: the major version is always 14 and the default rank is always 0.
/// </summary>
internal class PlatformTraits : FixedSettings
{
    public PlatformTraits( ExecutionState kind ) : base( kind ) { }

    public override int GetMajorVersion( )
    {
        return 14;
    }

    public override int GetDefaultRank( )
    {
        return 0;
    }
}
