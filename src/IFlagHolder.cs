/// <summary>
/// Reads a boolean flag and sets it from a service context.
/// </summary>
interface IFlagHolder
{
    bool GetFlag();
    void SetFlag(ServiceContext2 context);
}
