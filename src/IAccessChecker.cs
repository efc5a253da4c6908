/// <summary>
/// Sets, checks and commits boolean access on markup elements, with grant, revoke and reset.
/// </summary>
interface IAccessChecker
{
    void Reset();
    void Grant(ServiceContext2 context);
    void Revoke(string name);
    bool SetAccess(MarkupElement element, bool value);
    void Commit();
    bool CheckAccess(MarkupElement element, bool value);
}
