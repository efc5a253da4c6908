/// <summary>
/// Start, stop and reset hooks, with a start overload that takes an argument.
/// </summary>
interface ILifecycleHandler
{
    void OnStart();
    void OnStop();
    void OnReset();
    void OnStart(string argument);
}
