/// <summary>
/// Single Start operation.
/// </summary>
interface IStartable
{
    void Start();
}
