/// <summary>
/// Locator returning fixed values: path 12 and rank 0.
/// </summary>
internal class FixedSettings : SpecialRuntimeLocator
{
    public override int BuildPath() => 12;

    public override int GetDefaultRank() => 0;
}
