/// <summary>
/// Single Refresh operation for objects that can be refreshed.
/// </summary>
interface IRefreshable
{
    void Refresh();
}
