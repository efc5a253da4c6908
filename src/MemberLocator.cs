/// <summary>
/// Abstract base for locators that hold a fixed key and decide, either by name or by metadata blob,
/// whether they can handle a member.
/// </summary>
abstract class MemberLocator
{
    readonly string m_Key;

    public abstract bool CanHandleName(string name);

    public abstract bool CanHandleMember(Blob2 blob, AssemblyReader reader);

    protected MemberLocator(string key)
    {
        m_Key = key;
    }

    protected string GetKey() => m_Key;
}
