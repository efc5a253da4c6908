/// <summary>
/// A Failure whose message comes from the string table, set in its constructor.
/// </summary>
sealed class AssemblyLoadFailure : Failure
{
    public AssemblyLoadFailure()
    {
        SetMessage(StringTable4.Get(-662385472));
    }
}
