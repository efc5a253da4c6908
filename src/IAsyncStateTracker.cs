/// <summary>
/// Declares a completion query, a reset, and one object-returning member.
/// </summary>
interface IAsyncStateTracker
{
    bool IsComplete();
    object? __nf12c6e999802032ea0abebc4();
    void Reset();
}
