/// <summary>
/// Reports validity and enabled status as booleans.
/// </summary>
interface IStatusFlags
{
    bool IsValid();
    bool IsEnabled();
}
