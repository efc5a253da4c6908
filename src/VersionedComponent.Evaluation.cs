using System;

internal abstract partial class VersionedComponent
{
    /// <summary>
    /// Works out the component's own version; called once, on first use.
    /// </summary>
    protected abstract Version EvaluateVersion();
}
