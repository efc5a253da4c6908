/// <summary>
/// A guard that activates a ServiceContext2 and deactivates it again (ActivationGuard).
/// </summary>
internal abstract class Descriptor2
{
    /// <summary>
    /// Deactivates the context; false where it could not be deactivated.
    /// </summary>
    public abstract bool TryDeactivate(ServiceContext2 context);

    public abstract void Activate(ServiceContext2 context);
}
