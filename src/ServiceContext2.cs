/// <summary>
/// The context that a guard (Descriptor2) activates and deactivates: it holds the activation state.
/// </summary>
internal sealed class ServiceContext2
{
    AssemblyKind m_Host;

    /// <summary>
    /// The activation state; None until a guard activates the context.
    /// </summary>
    public AssemblyKind GetResolver() => m_Host;

    public void SetHost(AssemblyKind host)
    {
        m_Host = host;
    }
}
