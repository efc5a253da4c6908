using System.Reflection;

/// <summary>
/// An assembly reference that is resolved on demand by an assembly resolver.
/// </summary>
sealed class DeferredAssemblyReference : AssemblyReferenceBase
{
    public DeferredAssemblyReference(AssemblyName assemblyName, IAssemblyResolver2 resolver)
        : base(resolver)
    {
        m_AssemblyName = assemblyName;
    }

    protected override Assembly LoadAssembly()
    {
        return __naf87c8b0ca8b8c8bb6e71fe7().ResolveAssembly(m_AssemblyName, null);
    }

    protected override AssemblyName ReadAssemblyName()
    {
        return m_AssemblyName;
    }

    public override AssemblyName GetName()
    {
        return m_AssemblyName;
    }

    readonly AssemblyName m_AssemblyName;
}
