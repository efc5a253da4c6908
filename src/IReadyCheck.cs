/// <summary>
/// Reports readiness as a single boolean.
/// </summary>
interface IReadyCheck
{
    bool IsReady();
}
