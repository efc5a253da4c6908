/// <summary>
/// Defers or undefers contexts, reports readiness, and evaluates a filter to a CheckResult.
/// </summary>
interface IDeferredCheck
{
    bool IsReady();
    void Defer(ServiceContext2 context);
    void Undefer(ServiceContext2 context);
    CheckResult Evaluate(CallFilter filter);
}
