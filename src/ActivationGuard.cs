/*
 * Switches a context between the Activated and None states, and refuses to deactivate unless the
 * context's resolver reports Activated.
 */
using System;

sealed class ActivationGuard : Descriptor2
{
    public override bool TryDeactivate(ServiceContext2 context)
    {
        if (context.GetResolver() != AssemblyKind.Activated)
            throw new Exception(StringTable4.GetString(-662423540));

        context.SetHost(AssemblyKind.None);
        return true;
    }

    public override void Activate(ServiceContext2 context)
    {
        context.SetHost(AssemblyKind.Activated);
    }
}
