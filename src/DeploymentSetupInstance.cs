/*
 * A sealed setup instance rooted at the given path, passing null as the base's second argument.
 */
using System;

sealed class DeploymentSetupInstance : ProductSetupInstanceBase
{
    public DeploymentSetupInstance(String path) : base(path, null)
    {
    }

    protected override String TransformRelativePath(String path)
    {
        return base.TransformRelativePath(path);
    }
}
