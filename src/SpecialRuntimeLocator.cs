/// <summary>
/// A locator variant derived from RegistrySettings that reports major version 11 and rank 0. It
/// adds folder and process names for the Extended and ExtendedSecondary kinds, using the same text
/// for both. Every other kind falls back to the inherited folder and process-name lookups.
/// </summary>
class SpecialRuntimeLocator : RegistrySettings
{
    public SpecialRuntimeLocator(ExecutionState kind) :
        base(kind)
    {
    }

    public override int GetMajorVersion() => 11;

    public override int GetDefaultRank() => 0;

    protected override string? GetFolderName()
    {
        switch (GetKind())
        {
            case ExecutionState.Extended:
                return TextTable.GetString(1291584050);
            case ExecutionState.ExtendedSecondary:
                return TextTable.GetString(1291584034);
            default:
                return base.GetFolderName();
        }
    }

    public override string GetProcessName()
    {
        switch (GetKind())
        {
            case ExecutionState.Extended:
                return TextTable.GetString(1291584050);
            case ExecutionState.ExtendedSecondary:
                return TextTable.GetString(1291584034);
            default:
                return base.GetProcessName();
        }
    }
}
