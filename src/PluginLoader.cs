/// <summary>
/// MEF part importing IDependencyHost lazily, so the host is created on first access.
/// </summary>
[System.ComponentModel.Composition.Export]
internal sealed class PluginLoader
{
	[System.ComponentModel.Composition.Import]
	private System.Lazy<IDependencyHost> dependencyHost;
}
