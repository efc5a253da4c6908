internal sealed partial class PluginConfig
{
	/// <summary>
	/// The state that PluginConfig keeps; the tree holds no value of it.
	/// </summary>
	private enum State
	{
	}
}
