/// <summary>
/// Creates new ISession instances, which are disposable and should be disposed by callers.
/// </summary>
interface ISessionFactory
{
    ISession CreateSession();
}
