/// <summary>
/// Assigns a path either to a service context or to a named value.
/// </summary>
interface IPathSetter
{
    void SetPath(ServiceContext2 context, string path);
    void SetPathValue(string name, string path);
}
