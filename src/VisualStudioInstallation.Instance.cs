/// <summary>
/// A setup-service instance as a discovered tool: its installation path and its product package.
/// </summary>
internal sealed partial class VisualStudioInstallation
{
    public override string PathIdentity => instance.GetInstallationPath();

    public override ProductInfo ProductInfo => productInfo ??= new SetupPackageInfo(instance.GetProduct());
}
