/// <summary>
/// The activation state of a ServiceContext2, which ActivationGuard moves.
/// </summary>
internal enum AssemblyKind
{
    None,
    Activated
}
