/// <summary>
/// Exposes a single integer count.
/// </summary>
interface ICounter
{
    int GetCount();
}
