/// <summary>
/// Locator returning fixed values: major version 12 and rank 0.
/// </summary>
internal class FixedSettings : SpecialRuntimeLocator
{
    public FixedSettings(ExecutionState kind) : base(kind) { }

    public override int GetMajorVersion() => 12;

    public override int GetDefaultRank() => 0;
}
