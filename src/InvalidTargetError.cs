/// <summary>
/// Located-assembly result whose priority is fixed at -10.
/// </summary>
sealed class InvalidTargetError : LocatedAssembly
{
    public override int GetPriority()
    {
        return -10;
    }
}
