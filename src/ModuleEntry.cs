/// <summary>
/// Plain record of a counter value and two integer fields.
/// </summary>
struct ModuleEntry
{
    public Counter2 Counter;
    public int First;
    public int Second;
}
