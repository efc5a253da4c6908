using Microsoft.VisualStudio.Setup.Configuration;

/// <summary>
/// Judges a setup instance: a complete, launchable instance can run now; one that is registered
/// but not complete or not launchable can run once setup has finished.
/// </summary>
sealed class VsInstanceAdapter : IToolAvailability
{
    readonly ISetupInstance2 instance;

    public VsInstanceAdapter(ISetupInstance2 instance)
    {
        this.instance = instance;
    }

    public Feature GetCapability()
    {
        InstanceState state = instance.GetState();
        if ((state & InstanceState.Complete) == InstanceState.Complete && instance.IsLaunchable())
            return Feature.CanRunImmediately;
        if ((state & InstanceState.Registered) != 0)
            return Feature.CanRunEventually;
        return Feature.None;
    }
}
